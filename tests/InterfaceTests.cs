/*
 * Drives Interface.JudgeDisc against a temporary folder named in RECLIB_DISC, with the capacity in
 * RECLIB_CAPACITY; both are set for each test and cleared in Dispose. JudgeDisc reports a failure
 * in a modal message box, so a helper closes that box from a timer and returns the box's text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PublicUntility;
using Xunit;

public class InterfaceTests : IDisposable
{
	string disc = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	public InterfaceTests()
	{
		Directory.CreateDirectory(disc);
		Environment.SetEnvironmentVariable("RECLIB_DISC", disc);
		Environment.SetEnvironmentVariable("RECLIB_CAPACITY", "1000");
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("RECLIB_DISC", null);
		Environment.SetEnvironmentVariable("RECLIB_CAPACITY", null);
		Directory.Delete(disc, true);
	}

	/// <summary>
	/// Runs JudgeDisc and closes the message box it shows; gives the box's text, or null when none was shown.
	/// </summary>
	static string JudgeDisc(out bool result)
	{
		string shown = null;
		// The timer still ticks while the modal box runs its own message loop, which lets the
		// handler find the box by its form type name and read its private text field.
		Timer timer = new Timer { Interval = 50 };
		timer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form.GetType().Name == "MessageBoxForm")
				{
					shown = (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
					form.Close();
					return;
				}
			}
		};
		timer.Start();
		result = Interface.JudgeDisc();
		timer.Dispose();
		return shown;
	}

	[Fact]
	public void JudgeDiscAcceptsAnOpenDiscWithRoom()
	{
		bool result;
		// An existing, open and empty folder under the capacity passes without showing any box.
		Assert.Null(JudgeDisc(out result));
		Assert.True(result);
	}

	[Fact]
	public void JudgeDiscRefusesEachFailingDisc()
	{
		bool result;
		// Each failure is set up in turn: a missing folder, a plain file in place of the folder, a
		// .closed marker, and a file as large as the 1000 set in RECLIB_CAPACITY. The marker is
		// removed before the last case so that only the size makes it fail.
		Environment.SetEnvironmentVariable("RECLIB_DISC", Path.Combine(disc, "none"));
		Assert.StartsWith("Recorder is not ready", JudgeDisc(out result));
		Assert.False(result);

		string file = Path.Combine(disc, "file");
		File.WriteAllText(file, "");
		Environment.SetEnvironmentVariable("RECLIB_DISC", file);
		Assert.StartsWith("Get disc information failed", JudgeDisc(out result));
		Assert.False(result);

		Environment.SetEnvironmentVariable("RECLIB_DISC", disc);
		File.WriteAllText(Path.Combine(disc, ".closed"), "");
		Assert.StartsWith("Can't write to disc", JudgeDisc(out result));
		Assert.False(result);

		File.Delete(Path.Combine(disc, ".closed"));
		File.WriteAllBytes(Path.Combine(disc, "full.bin"), new byte[1000]);
		Assert.StartsWith("Can't write to disc", JudgeDisc(out result));
		Assert.False(result);
	}
}
