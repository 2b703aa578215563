/*
 * Lets a window be dragged by its pic_main picture box, fades the window back in whenever it is
 * restored, and adds minimize, maximize and system-menu styles. The constructor creates pic_main
 * after InitializeComponent and wires its mouse handlers, which share mouseIsDown and mouseDown to
 * move the form. DefWndProc watches size messages and starts timer_start, whose Tick handler
 * raises opacity until the fade ends. Load increments the shared ThreadBusy.ThreadNum counter
 * unless IsLoadSkin was set first.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;
using System.Reflection;
using PublicUntility;
namespace Evretix.Client.pdftoflash
{
    public partial class FormBase : Form
    {
        #region-------------Constant Set------------

        const int MSG_RENDER_END = 0x07EA;
        /// <summary>
        /// 改变大小的时触发
        /// </summary>
        const int WM_SIZE = 0x0005;
        const int WS_CLIPCHILDREN = 0x02000000;
        const int WS_MINIMIZEBOX = 0x00020000;  // Winuser.h
        const int WS_MAXIMIZEBOX = 0x00010000;  // Winuser.h
        const int WS_SYSMENU = 0x00080000;
        const int CS_DBLCLKS = 0x8;
        #endregion
        bool _canMove;
        public bool CanMove
        {
            get { return _canMove; }
            set { _canMove = value; }
        }
        /// <summary>
        /// Must be set before the Load event fires; when it is true, ThreadBusy.ThreadNum is left
        /// unchanged.
        /// </summary>
        public bool IsLoadSkin = false;
        protected PictureBox pic_main;
        public FormBase()
        {
            InitializeComponent();
            _canMove = true;
            // pic_main is built in code rather than in the designer, so subclasses reach it as a
            // protected field; its three mouse handlers carry out the drag.
            pic_main = new PictureBox();
            pic_main.Name = "pic_main";
            pic_main.MouseDown += picMain_MouseDown;
            pic_main.MouseMove += picMain_MouseMove;
            pic_main.MouseUp += picMain_MouseUp;
            SetDoubleBuffered(pic_main, true);
            Controls.Add(pic_main);
        }
        public static void SetDoubleBuffered(Control control, bool isDoubleBuffer)
        {
            Type controlType = control.GetType();

            // DoubleBuffered is protected on Control, so it is reached by reflection with
            // NonPublic instance binding; because Control declares it, the lookup finds it for any
            // control type.
            PropertyInfo pi = controlType.GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);

            pi.SetValue(control, isDoubleBuffer, null);
        }

        private void FormBase_Load(object sender, EventArgs e)
        {
            if (!IsLoadSkin)
            {
                ThreadBusy.ThreadNum++;
            }
        }

        int lastSizeType = 0;            // wParam of the last WM_SIZE

        protected override void DefWndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_SIZE:
                    {
                        int wp = m.WParam.ToInt32();
                        // A wParam of 0 is SIZE_RESTORED, which also comes on first show and on
                        // every edge drag, so the fade runs only when the last size message was a
                        // minimize or maximize.
                        if (wp == 0 && lastSizeType != 0)
                        {
                            double OpacityNum = 0;
                            Form frm = null;
                            // A form hosted inside another control fades its top-level Form from
                            // 0.5; a top-level form starts fully transparent.
                            if (!TopLevel)
                            {
                                OpacityNum = 0.5;
                                frm = TopLevelControl as Form;
                            }
                            frm = frm == null ? this : frm;
                            frm.Opacity = OpacityNum;
                            timer_start.Enabled = true;
                        }
                        lastSizeType = wp;
                    }
                    break;
            }
            base.DefWndProc(ref m);
        }
        bool mouseIsDown = false;        // 表示鼠标左键是否按下
        Point mouseDown;                 // 保存鼠标左键按下的位置

        private void picMain_MouseDown(object sender, MouseEventArgs e)
        {
            mouseIsDown = true;
            // Stored in pic_main client coordinates; pic_main moves with the form, so e minus
            // mouseDown is the pointer's travel since the press.
            mouseDown = new Point(e.X, e.Y);
        }
        private void picMain_MouseUp(object sender, MouseEventArgs e)
        {
            mouseIsDown = false;
        }

        private void picMain_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseIsDown)
            {
                // 当前鼠标位置（客户端坐标）
                // 减去鼠标左键按下的位置，得到窗口左上角的偏移量
                // 窗口原来的位置
                // 窗口新位置
                Location = new Point(
                     e.X - mouseDown.X + Location.X,
                     e.Y - mouseDown.Y + Location.Y);
            }
        }
        private void pic_main_MouseDown(object sender, MouseEventArgs e)
        {
            if (CanMove)
            {
            if (e.Button == MouseButtons.Left)
            {
                const int SC_MOVE = 0xF010;
                const int HTCAPTION = 0x0002;


                ApiFunction.ReleaseCapture();

                Control top = this.TopLevelControl;
                ApiFunction.SendMessage(top.Handle, WindowsMessage.WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
            }
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams param = base.CreateParams;
                param.Style |= WS_MINIMIZEBOX | WS_CLIPCHILDREN | WS_MAXIMIZEBOX | WS_SYSMENU;
                // Assigned rather than OR-ed, so CS_DBLCLKS becomes the only class style, which
                // lets the window receive double-click messages.
                param.ClassStyle = CS_DBLCLKS;
                return param;
            }
        }

        private void timer_start_Tick(object sender, EventArgs e)
        {
            Form frm = null;
            if (!TopLevel)
            {
                frm = TopLevelControl as Form;
            }
            frm = frm == null ? this : frm;
            // Each tick adds 0.3 at the timer's default 100 ms interval. From 0 the opacity goes
            // 0.3, 0.6, 0.9 and reaches 1 on the fourth tick; from 0.5 it reaches 1 on the second
            // tick. The timer then disables itself.
            frm.Opacity += 0.3;
            if (frm.Opacity >= 1)
            {
                (sender as Timer).Enabled = false;
            }
        }
    }
}
