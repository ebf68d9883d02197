// Stand-in for DirectShow's filters (DirectShowLib's VideoRenderer, VideoMixingRenderer,
// VideoMixingRenderer9, EnhancedVideoRenderer classes, the splitter and the renderers' pins).
// A video renderer keeps the window and rectangles it is given and fills the destination
// rectangle in that window with one flat colour; nothing is decoded, and the rendering settings
// the player passes (modes, mixing, deinterlacing) are accepted without effect. The picture's outer 5 %
// is a darker band, so what the source rectangle cuts off (overscan) can be seen.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace DirectShowLib
{
	public class FilterBase : IBaseFilter
	{
		internal string Name;
		private object[] pins;

		internal FilterBase(params string[] pinIds)
		{
			pins = Array.ConvertAll(pinIds, id => (object) new Pin(id));
		}

		public int EnumPins(out IEnumPins ppEnum)
		{
			ppEnum = new Enumerator(pins);
			return 0;
		}

		public int QueryFilterInfo(out FilterInfo pInfo)
		{
			pInfo = new FilterInfo();
			pInfo.achName = Name;
			return 0;
		}
	}

	internal class Pin : IPin
	{
		private string id;

		public Pin(string id)
		{
			this.id = id;
		}

		public int QueryId(out string Id)
		{
			Id = id;
			return 0;
		}
	}

	internal class Enumerator : IEnumPins, IEnumFilters
	{
		private object[] items;
		private int index;

		public Enumerator(object[] items)
		{
			this.items = items;
		}

		public int Next(int cPins, IPin[] ppPins, out int pcFetched)
		{
			return Fetch(cPins, ppPins, out pcFetched);
		}

		public int Next(int cFilters, IBaseFilter[] ppFilter, out int pcFetched)
		{
			return Fetch(cFilters, ppFilter, out pcFetched);
		}

		private int Fetch(int count, object[] target, out int fetched)
		{
			for (fetched = 0; fetched < count && index < items.Length; fetched++)
			{
				target[fetched] = items[index++];
			}
			return fetched == count ? 0 : 1;
		}
	}

	/// <summary>The AVI splitter: one entry per strh, the first of each type enabled.</summary>
	internal class Splitter : FilterBase, IAMStreamSelect
	{
		private List<string> streams;
		private bool[] enabled;

		public Splitter(List<string> streams)
		{
			this.streams = streams;
			enabled = new bool[streams.Count];
			for (int i = 0; i < streams.Count; i++)
			{
				enabled[i] = streams.IndexOf(streams[i]) == i;
			}
		}

		public int Count(out int pcStreams)
		{
			pcStreams = streams.Count;
			return 0;
		}

		public int Info(int lIndex, out AMMediaType ppmt, out AMStreamSelectInfoFlags pdwFlags, out int plcid, out int pdwGroup, out string ppszName, out object ppObject, out object ppUnk)
		{
			ppmt = new AMMediaType();
			ppmt.majorType = MediaType.FromFourCC(streams[lIndex]);
			pdwFlags = enabled[lIndex] ? AMStreamSelectInfoFlags.Enabled : 0;
			plcid = 0;
			// streams of one type form one group
			pdwGroup = streams.IndexOf(streams[lIndex]);
			ppszName = null;
			ppObject = ppUnk = null;
			return 0;
		}

		public int Enable(int lIndex, AMStreamSelectEnableFlags dwFlags)
		{
			for (int i = 0; i < streams.Count; i++)
			{
				if (streams[i] == streams[lIndex])
				{
					enabled[i] = i == lIndex;
				}
			}
			return 0;
		}
	}

	public abstract class VideoRendererBase : FilterBase, ISpecifyPropertyPages
	{
		protected Control owner;
		internal Rectangle window, source, destination;
		internal bool visible = true;
		internal int width, height;
		private SolidBrush brush, edge;

		internal VideoRendererBase(Color colour, string pin) : base(pin)
		{
			brush = new SolidBrush(colour);
			edge = new SolidBrush(ControlPaint.Dark(colour, 0.2f));
		}

		/// <summary>Connects the input pin to a video stream of the given size.</summary>
		internal void Connect(int width, int height)
		{
			this.width = width;
			this.height = height;
			window = source = destination = new Rectangle(0, 0, width, height);
		}

		internal void SetWindow(IntPtr hwnd)
		{
			if (owner != null)
			{
				owner.Paint -= Paint;
				owner.Invalidate();
			}
			owner = Control.FromHandle(hwnd);
			if (owner != null)
			{
				owner.Paint += Paint;
			}
		}

		internal void Changed()
		{
			if (owner != null)
			{
				owner.Invalidate();
			}
		}

		/// <summary>The video window inside the owner; destination is relative to it.</summary>
		protected virtual Rectangle Area
		{
			get { return window; }
		}

		private void Paint(object sender, PaintEventArgs e)
		{
			if (visible && width > 0)
			{
				Rectangle area = Area;
				Rectangle target = destination;
				target.Offset(area.Location);
				e.Graphics.SetClip(Rectangle.Intersect(area, target));
				// the whole picture, scaled as the source rectangle is to the destination
				float x = (float) target.Width / source.Width, y = (float) target.Height / source.Height;
				RectangleF picture = new RectangleF(target.X - source.X * x, target.Y - source.Y * y, width * x, height * y);
				e.Graphics.FillRectangle(edge, picture);
				picture.Inflate(-picture.Width / 20, -picture.Height / 20);
				e.Graphics.FillRectangle(brush, picture);
			}
		}

		public int GetPages(out DsCAUUID pPages)
		{
			pPages.cElems = 1;
			pPages.pElems = Marshal.AllocCoTaskMem(16);
			// one page, named after the filter's class
			Marshal.Copy(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(GetType().FullName)), 0, pPages.pElems, 16);
			return 0;
		}
	}

	/// <summary>The graph's default renderer.</summary>
	public class VideoRenderer : VideoRendererBase
	{
		public VideoRenderer() : base(Color.MediumPurple, "In")
		{
		}
	}

	public class VideoMixingRenderer : VideoRendererBase, IVMRFilterConfig, IVMRAspectRatioControl
	{

		public VideoMixingRenderer() : base(Color.SteelBlue, "VMR Input0")
		{
		}

		public int SetRenderingMode(VMRMode Mode)
		{
			return 0;
		}

		public int SetAspectRatioMode(VMRAspectRatioMode lpAMARMode)
		{
			return 0;
		}
	}

	public class VideoMixingRenderer9 : VideoRendererBase, IVMRFilterConfig9, IVMRAspectRatioControl9, IVMRMixerControl9, IVMRDeinterlaceControl9
	{

		public VideoMixingRenderer9() : base(Color.SeaGreen, "VMR Input0")
		{
		}

		public int SetNumberOfStreams(int dwMaxStreams)
		{
			return 0;
		}

		public int SetRenderingPrefs(VMR9RenderPrefs dwRenderFlags)
		{
			return 0;
		}

		public int SetRenderingMode(VMR9Mode Mode)
		{
			return 0;
		}

		public int SetAspectRatioMode(VMRAspectRatioMode dwARMode)
		{
			return 0;
		}

		public int SetMixingPrefs(VMR9MixerPrefs dwMixerPrefs)
		{
			return 0;
		}

		public int SetDeinterlacePrefs(VMR9DeinterlacePrefs dwDeinterlacePrefs)
		{
			return 0;
		}
	}

	/// <summary>The EVR draws into the whole client area of its window (no video window of its own).</summary>
	public class EnhancedVideoRenderer : VideoRendererBase, IMFGetService, IMFVideoDisplayControl
	{
		public EnhancedVideoRenderer() : base(Color.DarkOrange, "EVR Input0")
		{
		}

		public int GetService(ref Guid guidService, ref Guid riid, out object ppvObject)
		{
			bool found = guidService == MFServiceIdentifiers.MR_VIDEO_RENDER_SERVICE && riid == typeof(IMFVideoDisplayControl).GUID;
			ppvObject = found ? this : null;
			return found ? 0 : FilterGraph.E_NOINTERFACE;
		}

		public int SetVideoWindow(IntPtr hwndVideo)
		{
			SetWindow(hwndVideo);
			Changed();
			return 0;
		}

		public int SetVideoPosition(MFVideoNormalizedRect pnrcSource, DsRect prcDest)
		{
			source = Rectangle.FromLTRB((int) (pnrcSource.left * width), (int) (pnrcSource.top * height), (int) (pnrcSource.right * width), (int) (pnrcSource.bottom * height));
			if (prcDest != null)
			{
				destination = Rectangle.FromLTRB(prcDest.left, prcDest.top, prcDest.right, prcDest.bottom);
			}
			Changed();
			return 0;
		}

		public int SetAspectRatioMode(MFVideoAspectRatioMode dwAspectRatioMode)
		{
			return 0;
		}

		public int RepaintVideo()
		{
			Changed();
			return 0;
		}

		protected override Rectangle Area
		{
			get { return owner.ClientRectangle; }
		}
	}
}
