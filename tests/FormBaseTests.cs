/*
 * Exercises FormBase by reflection on its non-public members. The tests check four behaviours:
 * loading raises ThreadBusy.ThreadNum unless IsLoadSkin is set, a minimize and restore fades the
 * form back in, a left drag on pic_main moves the form, and CreateParams carries given style bits.
 * Protected Form and Control methods are invoked directly, so each test feeds the form messages
 * and mouse events without real input. The ThreadNum check is measured from its value at the
 * start, because the counter is static and shared with anything else that loads a FormBase.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Evretix.Client.pdftoflash;
using PublicUntility;
using Xunit;

public class FormBaseTests
{
    /// <summary>
    /// Selects non-public instance members, which reaches both the protected handlers and the
    /// private pic_main field.
    /// </summary>
    const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Looks the method up on the given declaring type rather than on the target's runtime type, so
    /// the protected base handler is found; an unknown name makes GetMethod yield null and the
    /// Invoke fails.
    /// </summary>
    static object Call(object target, Type type, string method, params object[] args)
    {
        return type.GetMethod(method, Hidden).Invoke(target, args);
    }

    [Fact]
    public void LoadCountsThreadNumUnlessIsLoadSkin()
    {
        int before = ThreadBusy.ThreadNum;
        using (FormBase form = new FormBase())
        {
            form.Show();
            Assert.Equal(before + 1, ThreadBusy.ThreadNum);
        }
        using (FormBase form = new FormBase { IsLoadSkin = true })
        {
            form.Show();
            // The second form sets IsLoadSkin, so the count must stay at before + 1 rather than
            // rise to before + 2.
            Assert.Equal(before + 1, ThreadBusy.ThreadNum);
        }
    }

    [Fact]
    public void RestoreFadesTheFormIn()
    {
        using (FormBase form = new FormBase())
        {
            form.Show();
            // Mono's X11 driver sends no WM_SIZE, so the messages go to WndProc as Windows sends them.
            // SIZE_RESTORED alone, as on first show or an edge drag, leaves the form opaque.
            Call(form, typeof(Form), "WndProc", Message.Create(form.Handle, 0x0005, IntPtr.Zero, IntPtr.Zero));
            Assert.Equal(1, form.Opacity);
            // A minimize (wParam 1) followed by a restore is what drops opacity to zero.
            Call(form, typeof(Form), "WndProc", Message.Create(form.Handle, 0x0005, (IntPtr)1, IntPtr.Zero));
            Call(form, typeof(Form), "WndProc", Message.Create(form.Handle, 0x0005, IntPtr.Zero, IntPtr.Zero));
            Assert.Equal(0, form.Opacity);
            // Messages are pumped so the fade can progress, with a five-second limit so a stalled
            // fade fails the assert instead of hanging the run.
            DateTime end = DateTime.Now.AddSeconds(5);
            while (form.Opacity < 1 && DateTime.Now < end)
            {
                Application.DoEvents();
            }
            Assert.Equal(1, form.Opacity);
        }
    }

    [Fact]
    public void DraggingPicMainMovesTheForm()
    {
        using (FormBase form = new FormBase())
        {
            form.Location = new Point(100, 100);
            Control pic = (Control)typeof(FormBase).GetField("pic_main", Hidden).GetValue(form);
            Call(pic, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
            Call(pic, typeof(Control), "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 30, 25, 0));
            // A press at (10,10) and a move to (30,25) shift the form by the pointer delta:
            // (100+20, 100+15) = (120,115).
            Assert.Equal(new Point(120, 115), form.Location);
            Call(pic, typeof(Control), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 30, 25, 0));
            // After mouse-up, a move with no button pressed must leave the form where it was.
            Call(pic, typeof(Control), "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 50, 50, 0));
            Assert.Equal(new Point(120, 115), form.Location);
        }
    }

    [Fact]
    public void CreateParamsCarryTheWindowStyles()
    {
        using (FormBase form = new FormBase())
        {
            CreateParams param = (CreateParams)typeof(FormBase).GetProperty("CreateParams", Hidden).GetValue(form);
            int styles = 0x00020000 | 0x00010000 | 0x00080000;
            // Masking compares only these three bits, so any other style bits the form sets don't
            // affect the result.
            Assert.Equal(styles, param.Style & styles);
            Assert.Equal(0x8, param.ClassStyle);
        }
    }
}
