/*
 * Example of the library: skins a form from skins/default/Example.xml and Example.png, sets its
 * label from Lang/<language>.lan (the first argument, en_us when none), and shows whether the
 * recorder's disc can be written.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PublicUntility;

static class Example
{
	[STAThread]
	static void Main(string[] args)
	{
		Form form = new Form { Name = "ExampleFrm", Text = "Example" };
		form.Controls.Add(new Label { Name = "lblTitle", Location = new Point(20, 20), AutoSize = true });
		Label disc = new Label { Name = "lblDisc", Location = new Point(20, 50), AutoSize = true };
		form.Controls.Add(disc);
		Fun fun = new Fun();
		fun.SetRangFrm(form);
		fun.ChangLang(form, args.Length > 0 ? args[0] : "");
		disc.Text = "Disc can be written: " + Interface.JudgeDisc();
		Application.Run(form);
	}
}
