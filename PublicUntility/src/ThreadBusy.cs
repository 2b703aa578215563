namespace PublicUntility
{
	/// <summary>
	/// Counts the forms that have loaded; FormBase_Load adds one unless IsLoadSkin is set.
	/// </summary>
	public class ThreadBusy
	{
		public static int ThreadNum;
	}
}
