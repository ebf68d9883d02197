// Stand-in for DirectShowLib (the .NET binding of DirectShow): the interfaces, enums and helper
// types that FF Player calls, with only the members it uses. Methods return HRESULTs as DirectShow's.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
	/// <summary>
	/// Like every interface here, this is a plain .NET interface with no attributes, whereas
	/// DirectShowLib declares its interfaces as COM imports with ComImport, Guid and
	/// InterfaceIsIUnknown attributes; there a COM object is cast to them through QueryInterface,
	/// while here only managed classes that implement them can be used.
	/// </summary>
	public interface IBaseFilter
	{
		int EnumPins(out IEnumPins ppEnum);
		int QueryFilterInfo(out FilterInfo pInfo);
	}

	public interface IPin
	{
		int QueryId(out string Id);
	}

	public interface IEnumPins
	{
		int Next(int cPins, IPin[] ppPins, out int pcFetched);
	}

	public interface IEnumFilters
	{
		int Next(int cFilters, IBaseFilter[] ppFilter, out int pcFetched);
	}

	public interface IFilterGraph2
	{
		int AddFilter(IBaseFilter pFilter, string pName);
		int FindFilterByName(string pName, out IBaseFilter ppFilter);
		int EnumFilters(out IEnumFilters ppEnum);
		int RenderFile(string lpcwstrFile, string lpcwstrPlayList);
	}

	public interface IMediaControl
	{
		int Run();
		int Pause();
		int Stop();
	}

	public interface IMediaEventEx
	{
		int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);
		int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2);
		int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData);
	}

	public interface IMediaSeeking
	{
		int GetCapabilities(out AMSeekingSeekingCapabilities pCapabilities);
		int GetDuration(out long pDuration);
		int GetCurrentPosition(out long pCurrent);
		int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags);
		int SetRate(double dRate);
	}

	public interface IBasicAudio
	{
		int put_Volume(int lVolume);
		int get_Volume(out int plVolume);
	}

	public interface IBasicVideo2
	{
		int GetVideoSize(out int pWidth, out int pHeight);
		int SetSourcePosition(int Left, int Top, int Width, int Height);
		int SetDestinationPosition(int Left, int Top, int Width, int Height);
		int GetPreferredAspectRatio(out int plAspectX, out int plAspectY);
	}

	public interface IVideoWindow
	{
		int put_Owner(IntPtr Owner);
		int put_WindowStyle(WindowStyle WindowStyle);
		int put_Visible(OABool Visible);
		int SetWindowPosition(int Left, int Top, int Width, int Height);
	}

	public interface IAMStreamSelect
	{
		int Count(out int pcStreams);
		int Info(int lIndex, out AMMediaType ppmt, out AMStreamSelectInfoFlags pdwFlags, out int plcid, out int pdwGroup, out string ppszName, out object ppObject, out object ppUnk);
		int Enable(int lIndex, AMStreamSelectEnableFlags dwFlags);
	}

	public interface ISpecifyPropertyPages
	{
		int GetPages(out DsCAUUID pPages);
	}

	public interface IVMRFilterConfig
	{
		int SetRenderingMode(VMRMode Mode);
	}

	public interface IVMRAspectRatioControl
	{
		int SetAspectRatioMode(VMRAspectRatioMode lpAMARMode);
	}

	public interface IVMRFilterConfig9
	{
		int SetNumberOfStreams(int dwMaxStreams);
		int SetRenderingPrefs(VMR9RenderPrefs dwRenderFlags);
		int SetRenderingMode(VMR9Mode Mode);
	}

	public interface IVMRAspectRatioControl9
	{
		int SetAspectRatioMode(VMRAspectRatioMode dwARMode);
	}

	public interface IVMRMixerControl9
	{
		int SetMixingPrefs(VMR9MixerPrefs dwMixerPrefs);
	}

	public interface IVMRDeinterlaceControl9
	{
		int SetDeinterlacePrefs(VMR9DeinterlacePrefs dwDeinterlacePrefs);
	}

	public interface IMFGetService
	{
		int GetService(ref Guid guidService, ref Guid riid, out object ppvObject);
	}

	public interface IMFVideoDisplayControl
	{
		int SetVideoWindow(IntPtr hwndVideo);
		int SetVideoPosition(MFVideoNormalizedRect pnrcSource, DsRect prcDest);
		int SetAspectRatioMode(MFVideoAspectRatioMode dwAspectRatioMode);
		int RepaintVideo();
	}

	public enum EventCode
	{
		Complete = 0x01
	}

	public enum OABool
	{
		False = 0,
		True = -1
	}

	[Flags]
	public enum WindowStyle
	{
		ClipChildren = 0x02000000,
		ClipSiblings = 0x04000000,
		Child = 0x40000000
	}

	[Flags]
	public enum AMSeekingSeekingFlags
	{
		NoPositioning = 0,
		AbsolutePositioning = 1,
		SeekToKeyFrame = 4
	}

	[Flags]
	public enum AMSeekingSeekingCapabilities
	{
		CanSeekAbsolute = 1
	}

	[Flags]
	public enum AMStreamSelectInfoFlags
	{
		Enabled = 1
	}

	public enum AMStreamSelectEnableFlags
	{
		Enable = 1
	}

	public enum VMRMode
	{
		Windowed = 1
	}

	public enum VMR9Mode
	{
		Windowed = 1
	}

	[Flags]
	public enum VMR9RenderPrefs
	{
		DoNotRenderBorder = 1
	}

	public enum VMRAspectRatioMode
	{
		None = 0
	}

	[Flags]
	public enum VMR9MixerPrefs
	{
		NoDecimation = 0x1,
		BiLinearFiltering = 0x10,
		RenderTargetYUV = 0x2000
	}

	public enum VMR9DeinterlacePrefs
	{
		NextBest = 1
	}

	[Flags]
	public enum MFVideoAspectRatioMode
	{
		MFVideoARMode_None = 0,
		MFVideoARMode_PreservePicture = 1,
		MFVideoARMode_PreservePixel = 2
	}

	public struct FilterInfo
	{
		public string achName;
	}

	public struct DsCAUUID
	{
		public int cElems;
		public IntPtr pElems;
	}

	public class AMMediaType
	{
		public Guid majorType;
	}

	/// <summary>Major types are the stream's FOURCC in DirectShow's base GUID.</summary>
	public static class MediaType
	{
		public static readonly Guid Video = FromFourCC("vids");
		public static readonly Guid Audio = FromFourCC("auds");

		internal static Guid FromFourCC(string fcc)
		{
			return new Guid(BitConverter.ToInt32(System.Text.Encoding.ASCII.GetBytes(fcc), 0), 0, 0x10, 0x80, 0, 0, 0xaa, 0, 0x38, 0x9b, 0x71);
		}
	}

	public class DsRect
	{
		public int left, top, right, bottom;

		public DsRect(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}
	}

	public class DsLong
	{
		private long value;

		public DsLong(long value)
		{
			this.value = value;
		}

		public long ToInt64()
		{
			return value;
		}
	}

	public class MFVideoNormalizedRect
	{
		public float left, top, right, bottom;

		public MFVideoNormalizedRect(RectangleF r)
		{
			left = r.Left;
			top = r.Top;
			right = r.Right;
			bottom = r.Bottom;
		}
	}

	public static class MFServiceIdentifiers
	{
		public static Guid MR_VIDEO_RENDER_SERVICE = new Guid("1092a86c-ab1a-459a-a336-831fbc4d11ff");
	}

	public static class DsError
	{
		/// <summary>
		/// Every negative HRESULT throws a COMException whose message is built from the code alone.
		/// DirectShowLib throws a COMException with DirectShow's error text when it has text for
		/// the code, and otherwise lets Marshal.ThrowExceptionForHR choose the exception type.
		/// </summary>
		public static void ThrowExceptionForHR(int hr)
		{
			if (hr < 0)
			{
				throw new COMException(string.Format("DirectShow error 0x{0:X8}", hr), hr);
			}
		}
	}
}

namespace DirectShowLib.SBE
{
	// The stream buffer engine: nothing of it is called; the namespace is imported by PlayerVMR9.
	internal static class StreamBufferEngine
	{
	}
}
