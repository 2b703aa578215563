using System;
using System.Runtime.InteropServices;

namespace PublicUntility
{
	/// <summary>
	/// user32 calls that FormBase.pic_main_MouseDown uses to let Windows drag the form.
	/// </summary>
	public class ApiFunction
	{
		[DllImport("user32.dll")]
		public static extern bool ReleaseCapture();

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
	}
}
