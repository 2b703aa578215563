/*
 * Declares the native recorder entry points and two Win32 calls, plus helpers for forms. Interface
 * checks that a drive holds a writable disc with free space before burning. It shows a message box
 * and returns false at the first check that fails, and it maps the library's integer return codes
 * to display text. Fun loads a per-form skin (an XML size and a PNG image named after the form
 * caption), resizes the form, clips it to a polygon with stepped corners, and paints the cropped
 * image on each Paint event; the bitmap lives in one field shared between loading and painting. It
 * also sets label captions from a per-language key file and reads control names through a switch
 * on the type name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Evretix.Controls;

namespace PublicUntility
{
	/// <summary>
	/// Static P/Invoke declarations. String arguments use the default ANSI marshaling and bool
	/// arguments the default four-byte Win32 BOOL unless an attribute says otherwise. Callers here
	/// treat a result of 1 as success, matching GetResultInfo.
	/// </summary>
	public class Interface
	{
		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_SetDriver(string DriverName);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_SetDevice(byte DeviceID);

		/// <summary>
		/// The three flags are filled in place by the native call; the values passed in only serve
		/// as starting values.
		/// </summary>
		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_GetSupportedWriteModes([In][Out] ref bool IsTaoSupported, [In][Out] ref bool IsDaoSupported, [In][Out] ref bool IsSaoSupported);

		/// <summary>
		/// Both buffers are allocated by the caller and written by the native side as ANSI bytes,
		/// so they must be large enough for the vendor and product text.
		/// </summary>
		[DllImport("RecLib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_GetVendorProductStrings(byte[] VendorNamePtr, byte[] ProductNamePtr);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_Load();

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_Unload();

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_EraseDisc();

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_IsDeviceReady();

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_GetDiscInfo([In][Out] ref bool IsDiscBlank, [In][Out] ref bool IsDiscWriteable, [In][Out] ref int DiscType);

		/// <summary>
		/// Adds remaining capacity to the outputs of Rec_GetDiscInfo; JudgeDisc uses it to reject
		/// discs with no room left.
		/// </summary>
		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_GetDiscInfoEx([In][Out] ref bool IsDiscBlank, [In][Out] ref bool IsDiscWriteable, [In][Out] ref int DiscType, [In][Out] ref ulong DiscRemainCapability);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_GetCdSpeeds([In][Out] ref uint CurrentReadSpeed, [In][Out] ref uint CurrentWriteSpeed, [In][Out] ref uint MaximumReadSpeed, [In][Out] ref uint MaximumWriteSpeed);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_GetCdSpeedsEx([In][Out] ref uint CurrentReadSpeed, [In][Out] ref uint CurrentWriteSpeed, [In][Out] ref uint MaximumReadSpeed, [In][Out] ref uint MaximumWriteSpeed, [In][Out] ref uint MinimunWriteSpeed);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_GetCdSpeedsEx2([In][Out] ref uint CurrentReadSpeed, [In][Out] ref uint CurrentWriteSpeed, [In][Out] ref uint MaximumReadSpeed, [In][Out] ref uint MaximumWriteSpeed, [In][Out] ref uint MinimunWriteSpeed, [In][Out] ref uint BestWriteSpeed);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_AddFiles(string SourName, string TarParentFolder, bool isMp3CD);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_AddFilesEx(string SourName, string TarParentFolder, bool isMp3CD, string TarFileName);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_DeleteFiles(string TargetName, bool isFolder);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_ClearFiles();

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_WriteDataCD(string VolumeName, bool IsMp3CD, bool IsTestWrite);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_WriteDataCDEx(string VolumeName, bool IsMp3CD, bool IsTestWrite, bool IsMultiSession, bool IsEjectDiscAfterRecord);

		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteDataCDEx2(string DriverName, string VolumeName, bool IsMp3CD, bool IsTestWrite, bool IsMultiSession, bool IsEjectDiscAfterRecord);

		/// <summary>
		/// Takes the same DriverName parameter as Rec_WriteGetProgressEx, Rec_GetWriteAsyncIsOverEx
		/// and Rec_GetWriteAsyncErrCodeEx, which take the drive by the same name.
		/// </summary>
		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteDataCDEx2_Async(string DriverName, string VolumeName, bool IsMp3CD, bool IsTestWrite, bool IsMultiSession, bool IsEjectDiscAfterRecord);

		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteUDFDataCD(string VolumeName, bool IsTestWrite);

		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteClose();

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_WriteImageToCD(string ImageFileName, bool IsTestWrite);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_WriteGetProgress();

		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteGetProgressEx(string DriverName);

		/// <summary>
		/// The current file name comes back in a caller-supplied byte buffer, not as a string.
		/// </summary>
		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_WriteGetCurrBurnFileName(byte[] CurrBurnFile);

		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteGetCurrBurnFileNameEx(string DriverName, byte[] CurrBurnFile);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_StopWrite();

		[DllImport("RecLib.dll")]
		public static extern int Rec_GetWriteAsyncIsOverEx(string DriverName);

		[DllImport("RecLib.dll")]
		public static extern int Rec_GetWriteAsyncErrCodeEx(string DriverName);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Rec_VerifyDisc(string DriverName);

		/// <summary>
		/// TimeLength is returned in a caller-supplied byte buffer, while the track and sector
		/// lengths come back through the ref values.
		/// </summary>
		[DllImport("RecLib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern int Rec_GetAudioFileInfo(string FileName, ref uint TrackLength, ref uint SectorLength, byte[] TimeLength);

		[DllImport("RecLib.dll")]
		public static extern int Rec_SetImageFile(string ImageFileName);

		/// <summary>
		/// The audio file names travel in a single byte array rather than a string array, so the
		/// caller must pack them into that buffer.
		/// </summary>
		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteAudioCD(bool IsTestWrite, byte[] AudioFileNames);

		[DllImport("RecLib.dll")]
		public static extern int Rec_SetAutoRunDisc(string pAutoRunExeFileNameOfDisc, string pAutoRunIconFileNameOfDisc);

		[DllImport("RecLib.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern int Rec_GetTrackInfo(byte DeviceId, string ImageFileName, [MarshalAs(UnmanagedType.LPArray)] ref DISCTRACK_INFO[] pDiscTrack_Info);

		[DllImport("RecLib.dll")]
		public static extern int Rec_SaveAudioTrack(byte DeviceId, int TrackIndex, string SaveFileName);

		/// <summary>
		/// Source and target drives are chosen by device id, and the temporary file path is passed
		/// as bytes.
		/// </summary>
		[DllImport("RecLib.dll")]
		public static extern int Rec_CopyDisc(byte SourceDeviceId, byte TargetDeviceId, byte[] CopyTempFile);

		[DllImport("RecLib.dll")]
		public static extern int Rec_CopyDiscGetProgress();

		[DllImport("RecLib.dll")]
		public static extern int Rec_CopyStop();

		/// <summary>
		/// The file count is passed separately from the byte buffer of MPEG file names, so it must
		/// match the number of names packed into that buffer; the same holds for the SVCD and DVD
		/// variants below.
		/// </summary>
		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteVideoCD(string VolumeName, int VCDSourceMpegFileNumber, byte[] VCDSourceMpegFileNames);

		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteVideoCDEx(string VolumeName, bool bRecompress, int Format, int AspectRatio, int DVDSourceMpegFileNumber, byte[] DVDSourceMpegFileNames);

		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteSVCD(string VolumeName, bool bRecompress, int Format, int AspectRatio, int DVDSourceMpegFileNumber, byte[] DVDSourceMpegFileNames);

		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteDVDVideo(string VolumeName, int DVDSourceMpegFileNumber, byte[] DVDSourceMpegFileNames);

		[DllImport("RecLib.dll")]
		public static extern int Rec_WriteDVDVideoEx(string VolumeName, bool bRecompress, int Format, int AspectRatio, int DVDSourceMpegFileNumber, byte[] DVDSourceMpegFileNames);

		/// <summary>
		/// EntryPoint maps this managed name onto the kernel32 export GetDriveType, which returns
		/// the Win32 drive type code for a root path.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "GetDriveType")]
		public static extern uint GetDriverType(string name);

		/// <summary>
		/// Win32 ShellExecute imported from shell32; FsShowCmd is the window show command passed
		/// through unchanged.
		/// </summary>
		[DllImport("shell32.dll")]
		public static extern int ShellExecute(IntPtr hwnd, string lpszOp, string lpszFile, string lpszParams, string lpszDir, int FsShowCmd);

		/// <summary>
		/// Runs three checks in order and stops at the first one that fails: device readiness, then
		/// disc information, then writability and space. Each failure shows a modal message box
		/// before returning false, so callers only need to act on the boolean.
		/// </summary>
		public static bool JudgeDisc()
		{
			// Readiness counts only when the call returns exactly 1; any other code, including 0
			// or a negative error, is treated as not ready.
			if (Rec_IsDeviceReady() != 1)
			{
				MessageBox.Show("Recorder is not ready, please retry!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			// Locals start at neutral values and are overwritten by the native call through ref.
			bool IsDiscBlank = false;
			bool IsDiscWriteable = false;
			int DiscType = 0;
			ulong DiscRemainCapability = 0;
			if (Rec_GetDiscInfoEx(ref IsDiscBlank, ref IsDiscWriteable, ref DiscType, ref DiscRemainCapability) != 1)
			{
				MessageBox.Show("Get disc information failed, please retry!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			// DiscRemainCapability is unsigned, so the second test rejects only zero remaining
			// capacity; a disc that is not writable fails regardless of space.
			if (!IsDiscWriteable || DiscRemainCapability <= 0)
			{
				MessageBox.Show("Can't write to disc, insert a writable disc to continue.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps a library return code to display text: 1 is success, 0 is a generic failure and
		/// negative values are specific errors. Unlisted codes fall to the default text with the
		/// number appended, e.g. -999 gives "其它错误: 错误码= -999", so the result is never empty.
		/// </summary>
		public static string GetResultInfo(int ret)
		{
			string returnstr;
			switch (ret)
			{
			case 1:
				returnstr = "调用成功";
				break;
			case 0:
				returnstr = "调用失败";
				break;
			case -5:
				returnstr = "发送操作命令失败";
				break;
			case -6:
				returnstr = "发送刻录命令失败";
				break;
			case -7:
				returnstr = "错误的命令请求";
				break;
			case -8:
				returnstr = "错误的驱动器号";
				break;
			case -10:
				returnstr = "错误的操作命令";
				break;
			case -15:
				returnstr = "设备没有准备好或者设备忙";
				break;
			case -44:
				returnstr = "空白盘片检查错误";
				break;
			case -50:
				returnstr = "该盘片是空白盘片";
				break;
			case -100:
				returnstr = "用户终止了刻录操作";
				break;
			case -109:
				returnstr = "文件创建失败";
				break;
			case -113:
				returnstr = "写盘片错误";
				break;
			case -124:
				returnstr = "刻录的数据量超过了盘片容量";
				break;
			case -144:
				returnstr = "错误的轨道类型";
				break;
			case -156:
				returnstr = "不能识别的镜像文件";
				break;
			case -157:
				returnstr = "不能刻录到DVD盘片";
				break;
			case -158:
				returnstr = "在目标盘上没有足够的空间";
				break;
			case -159:
				returnstr = "在硬盘上没有足够的空间保存临时文件";
				break;
			case -160:
				returnstr = "复制盘片时临时文件创建错误";
				break;
			case -161:
				returnstr = "复制盘片时找不到临时文件";
				break;
			case -162:
				returnstr = "复制盘片时使用的文件格式不正确";
				break;
			case -301:
				returnstr = "不是可写盘片";
				break;
			case -304:
				returnstr = "读盘片错误";
				break;
			case -305:
				returnstr = "读取轨道信息错误";
				break;
			case -510:
				returnstr = "解码音乐文件错误";
				break;
			case -511:
				returnstr = "准备刻录时盘片错误";
				break;
			case -512:
				returnstr = "文件容量太大";
				break;
			case -601:
				returnstr = "转换文件初始化错误";
				break;
			case -602:
				returnstr = "转换文件错误";
				break;
			case -603:
				returnstr = "转换文件开始错误";
				break;
			default:
				returnstr = "其它错误: 错误码= " + ret.ToString();
				break;
			}
			return returnstr;
		}
	}
	/// <summary>
	/// Skin and language helpers. The instance methods share TempBmp, while the static methods keep
	/// no state.
	/// </summary>
	public class Fun
	{
		/// <summary>
		/// Cropped skin image, set by SetRangFrm through GetFrmSize and drawn by OnPaint. One
		/// instance holds one image, so forms that share an instance all paint whatever image was
		/// loaded last.
		/// </summary>
		public Bitmap TempBmp;

		/// <summary>
		/// Loads the skin named after the form's Text, not its Name. It leaves the form unchanged
		/// if either size is zero or at least 2000, or if no image was made. On success it sizes
		/// and centers the form, hooks OnPaint, and replaces the window region with a polygon that
		/// cuts stepped corners.
		/// </summary>
		public void SetRangFrm(Form sender)
		{
			int FrmWidth = 0;
			int FrmHeight = 0;
			// Writes the TempBmp field directly through the out argument, so OnPaint sees the new
			// image.
			GetFrmSize(out FrmWidth, out FrmHeight, sender.Text, out TempBmp);
			if (FrmWidth == 0 || FrmHeight == 0 || FrmWidth >= 2000 || FrmHeight >= 2000 || TempBmp == null)
			{
				return;
			}
			sender.Width = FrmWidth;
			sender.Height = FrmHeight;
			sender.StartPosition = FormStartPosition.CenterScreen;
			sender.WindowState = FormWindowState.Normal;
			sender.Paint += OnPaint;
			List<Point> points = new List<Point>();
			// The corners are computed from the size just assigned, so the region matches the skin
			// dimensions; reading Width and Height before those assignments would clip to the old
			// size.
			int rightFace = sender.Width;
			int bottomFace = sender.Height;
			// Points run clockwise from the top-left corner, and each corner steps 8 pixels along
			// each edge. For example, the top-left corner goes (0,8), (1,8), (1,6), (2,6), (2,4)
			// and so on to (8,0). For a 400 by 300 form, the straight top edge runs from (8,0) to
			// (392,0) and the right edge from (400,8) to (400,292).
			points.Add(new Point(0, 8));
			points.Add(new Point(1, 8));
			points.Add(new Point(1, 6));
			points.Add(new Point(2, 6));
			points.Add(new Point(2, 4));
			points.Add(new Point(3, 4));
			points.Add(new Point(3, 3));
			points.Add(new Point(4, 3));
			points.Add(new Point(4, 2));
			points.Add(new Point(5, 2));
			points.Add(new Point(6, 2));
			points.Add(new Point(6, 1));
			points.Add(new Point(7, 1));
			points.Add(new Point(8, 1));
			points.Add(new Point(8, 0));
			// Mirror of the top-left staircase, offset from rightFace.
			points.Add(new Point(rightFace - 8, 0));
			points.Add(new Point(rightFace - 8, 1));
			points.Add(new Point(rightFace - 7, 1));
			points.Add(new Point(rightFace - 6, 1));
			points.Add(new Point(rightFace - 6, 2));
			points.Add(new Point(rightFace - 5, 2));
			points.Add(new Point(rightFace - 4, 2));
			points.Add(new Point(rightFace - 4, 3));
			points.Add(new Point(rightFace - 3, 3));
			points.Add(new Point(rightFace - 3, 4));
			points.Add(new Point(rightFace - 2, 4));
			points.Add(new Point(rightFace - 2, 6));
			points.Add(new Point(rightFace - 1, 6));
			points.Add(new Point(rightFace - 1, 8));
			points.Add(new Point(rightFace, 8));
			// Bottom-right staircase, offset from both rightFace and bottomFace.
			points.Add(new Point(rightFace, bottomFace - 8));
			points.Add(new Point(rightFace - 1, bottomFace - 8));
			points.Add(new Point(rightFace - 1, bottomFace - 6));
			points.Add(new Point(rightFace - 2, bottomFace - 6));
			points.Add(new Point(rightFace - 2, bottomFace - 4));
			points.Add(new Point(rightFace - 3, bottomFace - 4));
			points.Add(new Point(rightFace - 3, bottomFace - 3));
			points.Add(new Point(rightFace - 4, bottomFace - 3));
			points.Add(new Point(rightFace - 4, bottomFace - 2));
			points.Add(new Point(rightFace - 5, bottomFace - 2));
			points.Add(new Point(rightFace - 6, bottomFace - 2));
			points.Add(new Point(rightFace - 6, bottomFace - 1));
			points.Add(new Point(rightFace - 7, bottomFace - 1));
			points.Add(new Point(rightFace - 8, bottomFace - 1));
			points.Add(new Point(rightFace - 8, bottomFace));
			// Bottom-left staircase; AddPolygon closes the figure, joining the last point (0,
			// bottomFace-8) back to (0,8).
			points.Add(new Point(8, bottomFace));
			points.Add(new Point(8, bottomFace - 1));
			points.Add(new Point(7, bottomFace - 1));
			points.Add(new Point(6, bottomFace - 1));
			points.Add(new Point(6, bottomFace - 2));
			points.Add(new Point(5, bottomFace - 2));
			points.Add(new Point(4, bottomFace - 2));
			points.Add(new Point(4, bottomFace - 3));
			points.Add(new Point(3, bottomFace - 3));
			points.Add(new Point(3, bottomFace - 4));
			points.Add(new Point(2, bottomFace - 4));
			points.Add(new Point(2, bottomFace - 6));
			points.Add(new Point(1, bottomFace - 6));
			points.Add(new Point(1, bottomFace - 8));
			points.Add(new Point(0, bottomFace - 8));
			GraphicsPath path = new GraphicsPath();
			path.AddPolygon(points.ToArray());
			// The region limits both drawing and mouse hit-testing to the polygon, so the stepped
			// corner pixels are cut away from the window.
			sender.Region = new Region(path);
		}

		/// <summary>
		/// Draws TempBmp with its top-left at the client origin; this handler is hooked only after
		/// SetRangFrm has confirmed the image is not null.
		/// </summary>
		public void OnPaint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawImage(TempBmp, new Point(0, 0));
		}

		/// <summary>
		/// Builds both paths from the startup folder and reads them only when both exist; otherwise
		/// all outputs stay zero or null. For example, the caption "Main" gives
		/// skins/default/Main.xml and skins/default/Main.png. The size comes from the FrmWidth and
		/// FrmHeight attributes of the first /Skin/Item element, and the image is the PNG cropped
		/// from its top-left corner to that size.
		/// </summary>
		public void GetFrmSize(out int FrmWidth, out int FrmHeight, string CurrFrmName, out Bitmap TempBmp)
		{
			FrmWidth = 0;
			FrmHeight = 0;
			TempBmp = null;
			string XmlFile = Path.Combine(Application.StartupPath, "skins", "default", CurrFrmName + ".xml");
			string ImageFile = Path.Combine(Application.StartupPath, "skins", "default", CurrFrmName + ".png");
			if (File.Exists(XmlFile) && File.Exists(ImageFile))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(XmlFile);
				XmlElement e = (XmlElement)doc.SelectSingleNode("/Skin/Item");
				FrmWidth = Convert.ToInt32(e.GetAttribute("FrmWidth"));
				FrmHeight = Convert.ToInt32(e.GetAttribute("FrmHeight"));
				// KiCut shrinks the crop when the PNG is smaller than the requested size. The
				// bitmap can then be smaller than FrmWidth by FrmHeight, while the form still
				// takes the size from the XML.
				// Both bitmaps are disposed so the PNG is not left locked; a null cut leaves TempBmp null.
				using (Bitmap Source = new Bitmap(ImageFile))
				using (Bitmap Cut = KiCut(Source, 0, 0, FrmWidth, FrmHeight))
				{
					TempBmp = Cut == null ? null : new Bitmap(Cut);
				}
			}
		}

		/// <summary>
		/// Copies a rectangle starting at (StartX, StartY) into a new bitmap with the same pixel
		/// format. It returns null for a null source or a start outside the image. A rectangle
		/// running past the edge is clipped: a 300 by 200 image with start (0,0) and size 400 by
		/// 250 yields 300 by 200. Any exception while creating or drawing, for example a size that
		/// ends up zero, also yields null.
		/// </summary>
		public Bitmap KiCut(Bitmap b, int StartX, int StartY, int iWidth, int iHeight)
		{
			if (b == null)
			{
				return null;
			}
			int w = b.Width;
			int h = b.Height;
			if (StartX >= w || StartY >= h)
			{
				return null;
			}
			if (StartX + iWidth > w)
			{
				iWidth = w - StartX;
			}
			if (StartY + iHeight > h)
			{
				iHeight = h - StartY;
			}
			try
			{
				Bitmap bmpOut = new Bitmap(iWidth, iHeight, b.PixelFormat);
				Graphics g = Graphics.FromImage(bmpOut);
				g.DrawImage(b, new Rectangle(0, 0, iWidth, iHeight), new Rectangle(StartX, StartY, iWidth, iHeight), GraphicsUnit.Pixel);
				g.Dispose();
				return bmpOut;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Loads the .lan file from the Lang folder, with an empty name falling back to en_us, and
		/// passes each direct child of the form to FillLangInfo. Controls nested inside panels or
		/// group boxes are not visited.
		/// </summary>
		public void ChangLang(Form SelFrm, string LanguageNameStr)
		{
			if (LanguageNameStr == "")
			{
				LanguageNameStr = "en_us";
			}
			StringList LanguageFile = new StringList();
			LanguageFile.LoadFromFile(Path.Combine(Application.StartupPath, "Lang", LanguageNameStr + ".lan"));
			for (int i = 0; i < SelFrm.Controls.Count; i++)
			{
				if (SelFrm.Controls[i] != null)
				{
					FillLangInfo(SelFrm, SelFrm.Controls[i], LanguageFile);
				}
			}
		}

		/// <summary>
		/// Looks up the key FormName.ControlName.Caption, e.g. "MainFrm.lblTitle.Caption", and sets
		/// the text only for labels whose key is present. LinkLabel derives from Label, so it is
		/// included; other control types are left unchanged.
		/// </summary>
		public static void FillLangInfo(Form SelFrm, Control control, StringList langList)
		{
			string FormControlPrefix = SelFrm.Name + "." + control.Name + ".";
			if (control is Label)
			{
				string propName = FormControlPrefix + "Caption";
				if (langList.IndexOf(propName) >= 0)
				{
					((Label)control).Text = langList.GetValue(propName);
				}
			}
		}

		/// <summary>
		/// Returns the control's Name for the listed type names, and an empty string for any other
		/// type name. SenderType must match the real type of sender, because each branch casts and
		/// a mismatch throws InvalidCastException. ButtonControl comes from the imported controls
		/// namespace.
		/// </summary>
		public static void getControlInfo(string SenderType, object sender, out string ControlName)
		{
			switch (SenderType)
			{
			case "Button":
				ControlName = ((Button)sender).Name;
				break;
			case "Label":
				ControlName = ((Label)sender).Name;
				break;
			case "TextBox":
				ControlName = ((TextBox)sender).Name;
				break;
			case "PictureBox":
				ControlName = ((PictureBox)sender).Name;
				break;
			case "ComboBox":
				ControlName = ((ComboBox)sender).Name;
				break;
			case "GroupBox":
				ControlName = ((GroupBox)sender).Name;
				break;
			case "Panel":
				ControlName = ((Panel)sender).Name;
				break;
			case "CheckBox":
				ControlName = ((CheckBox)sender).Name;
				break;
			case "RadioButton":
				ControlName = ((RadioButton)sender).Name;
				break;
			case "TrackBar":
				ControlName = ((TrackBar)sender).Name;
				break;
			case "LinkLabel":
				ControlName = ((LinkLabel)sender).Name;
				break;
			case "ButtonControl":
				ControlName = ((ButtonControl)sender).Name;
				break;
			default:
				ControlName = string.Empty;
				break;
			}
		}
	}
}
