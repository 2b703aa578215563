using System.Runtime.InteropServices;

namespace PublicUntility
{
	/// <summary>
	/// One track of a disc, filled by Interface.Rec_GetTrackInfo.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DISCTRACK_INFO
	{
		public int TrackIndex;
		public int TrackType;
		public uint SectorLength;
	}
}
