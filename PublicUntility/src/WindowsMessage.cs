/*
 * Holds the Windows system-command message code as a named constant.
 */
namespace PublicUntility
{
	public class WindowsMessage
	{
		public const int WM_SYSCOMMAND = 0x0112;
	}
}
