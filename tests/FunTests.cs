using System;
using System.Drawing;
using System.IO;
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
		Assert.Equal("标题", title.Text);
		Assert.Equal("other", other.Text);
		Assert.Equal("ok", ok.Text);
	}
}
