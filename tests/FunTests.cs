/*
 * Checks the PublicUntility helpers: Interface.GetResultInfo's message lookup,
 * Fun.getControlInfo's per-type name reading, Fun.KiCut's cropping, and the language and skin
 * loaders. Language files are Key=Value lines keyed FormName.ControlName.Caption and are read
 * through StringList. ChangLang reads from a Lang folder under Application.StartupPath, so that
 * test writes its files there and leaves them in place.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Evretix.Controls;
using PublicUntility;
using Xunit;

public class FunTests
{
	[Fact]
	public void GetResultInfoNamesListedAndUnlistedCodes()
	{
		Assert.Equal("刻录的数据量超过了盘片容量", Interface.GetResultInfo(-124));
		// A code with no listed message falls back to a generic text that embeds the code itself.
		Assert.Equal("其它错误: 错误码= -999", Interface.GetResultInfo(-999));
	}

	[Fact]
	public void GetControlInfoReadsNamesByType()
	{
		string name;
		Fun.getControlInfo("ButtonControl", new ButtonControl { Name = "btnOk" }, out name);
		Assert.Equal("btnOk", name);
		Fun.getControlInfo("Label", new Label { Name = "lblTitle" }, out name);
		Assert.Equal("lblTitle", name);
		// A ListBox yields an empty name, and a type name that disagrees with the control's actual
		// type throws InvalidCastException.
		Fun.getControlInfo("ListBox", new ListBox { Name = "lstFiles" }, out name);
		Assert.Equal("", name);
		Assert.Throws<InvalidCastException>(() => Fun.getControlInfo("Button", new Label(), out name));
	}

	[Fact]
	public void KiCutClipsToTheImage()
	{
		Fun fun = new Fun();
		using (Bitmap image = new Bitmap(300, 200))
		{
			// The request at 100,50 sized 400x250 is clipped to the 300x200 image: width
			// 300-100=200 and height 200-50=150. Starting at x=300, on the right edge, nothing
			// remains, so null comes back.
			Bitmap cut = fun.KiCut(image, 100, 50, 400, 250);
			Assert.Equal(new Size(200, 150), cut.Size);
			Assert.Null(fun.KiCut(image, 300, 0, 10, 10));
		}
	}

	[Fact]
	public void FillLangInfoSetsLabelsWithAKey()
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "MainFrm.lblTitle.Caption=标题\nMainFrm.btnOk.Caption=OK\n");
		StringList lang = new StringList();
		lang.LoadFromFile(file);
		Form form = new Form { Name = "MainFrm" };
		Label title = new Label { Name = "lblTitle", Text = "title" };
		Label other = new Label { Name = "lblOther", Text = "other" };
		Button ok = new Button { Name = "btnOk", Text = "ok" };
		foreach (Control control in new Control[] { title, other, ok })
		{
			Fun.FillLangInfo(form, control, lang);
		}
		// Only Labels with a key are set: lblOther has no line and keeps its text, and the Button
		// keeps its text even though its key exists.
		Assert.Equal("标题", title.Text);
		Assert.Equal("other", other.Text);
		Assert.Equal("ok", ok.Text);
	}

	[Fact]
	public void SetRangFrmSkinsAFormAfterItsCaption()
	{
		Fun fun = new Fun();
		Form form = new Form { Text = "Skin", Size = new Size(300, 300) };
		fun.SetRangFrm(form);
		// A form captioned Skin is resized to 240x160 and given a Region, and painting it must put
		// a fixed colour at pixel (10,10).
		Assert.Equal(new Size(240, 160), form.Size);
		Assert.NotNull(form.Region);
		using (Bitmap canvas = new Bitmap(240, 160))
		using (Graphics g = Graphics.FromImage(canvas))
		{
			typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 240, 160)) });
			Assert.Equal(Color.FromArgb(200, 30, 40).ToArgb(), canvas.GetPixel(10, 10).ToArgb());
		}
		// Captions NoSkin and Big must leave both the size and the Region untouched.
		foreach (string caption in new string[] { "NoSkin", "Big" })
		{
			Form plain = new Form { Text = caption, Size = new Size(300, 300) };
			fun.SetRangFrm(plain);
			Assert.Equal(new Size(300, 300), plain.Size);
			Assert.Null(plain.Region);
		}
	}

	[Fact]
	public void ChangLangSetsTheFormsOwnLabels()
	{
		string folder = Path.Combine(Application.StartupPath, "Lang");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "en_us.lan"), "LangFrm.lblTitle.Caption=Title\nLangFrm.lblInner.Caption=Inner\n");
		File.WriteAllText(Path.Combine(folder, "zh_cn.lan"), "LangFrm.lblTitle.Caption=标题\n");
		Form form = new Form { Name = "LangFrm" };
		Label title = new Label { Name = "lblTitle" };
		Label none = new Label { Name = "lblNone", Text = "none" };
		Label inner = new Label { Name = "lblInner", Text = "inner" };
		Panel panel = new Panel();
		panel.Controls.Add(inner);
		form.Controls.AddRange(new Control[] { title, none, panel });
		Fun fun = new Fun();
		// An empty language falls back to en_us. lblNone has no key and keeps its text, and
		// lblInner sits inside a Panel and keeps its text too, so only the form's direct children
		// change.
		fun.ChangLang(form, "");
		Assert.Equal("Title", title.Text);
		Assert.Equal("none", none.Text);
		Assert.Equal("inner", inner.Text);
		// Switching to zh_cn reloads the captions from that language's own file.
		fun.ChangLang(form, "zh_cn");
		Assert.Equal("标题", title.Text);
	}
}
