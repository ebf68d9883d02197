// Stand-in for DirectShow's Filter Graph Manager (DirectShowLib's FilterGraph and FilterGraphNoThread).
// Rendering a file reads its RIFF header (AVI: avih and one strh per stream; WAVE: fmt byte rate
// and data size); media time runs with the clock times the rate; at the end of the duration the
// graph queues EC_COMPLETE and posts the notify message to the window set with SetNotifyWindow,
// on that window's thread. IVideoWindow and IBasicVideo2 go to the connected video renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DirectShowLib
{
	public class FilterGraph : IFilterGraph2, IMediaControl, IMediaEventEx, IMediaSeeking, IBasicAudio, IBasicVideo2, IVideoWindow
	{
		internal const int E_NOINTERFACE = unchecked((int) 0x80004002);
		const int E_ABORT = unchecked((int) 0x80004004);
		const int VFW_E_NOT_FOUND = unchecked((int) 0x80040216);
		const int VFW_E_UNSUPPORTED_STREAM = unchecked((int) 0x80040265);

		private List<FilterBase> filters = new List<FilterBase>();
		private Queue<EventCode> events = new Queue<EventCode>();
		private System.Threading.Timer timer;
		private Control notify;
		private int notifyMessage;
		private IntPtr notifyData;
		private long duration, position, keyFramePeriod;
		private DateTime since;
		private bool running, audio;
		private double rate = 1;
		private int volume;
		private VideoRendererBase video;

		public FilterGraph()
		{
			timer = new System.Threading.Timer(End);
		}

		#region IFilterGraph2

		public int AddFilter(IBaseFilter pFilter, string pName)
		{
			((FilterBase) pFilter).Name = pName;
			filters.Add((FilterBase) pFilter);
			return 0;
		}

		public int FindFilterByName(string pName, out IBaseFilter ppFilter)
		{
			ppFilter = filters.Find(f => f.Name == pName);
			return ppFilter == null ? VFW_E_NOT_FOUND : 0;
		}

		public int EnumFilters(out IEnumFilters ppEnum)
		{
			ppEnum = new Enumerator(filters.ToArray());
			return 0;
		}

		public int RenderFile(string lpcwstrFile, string lpcwstrPlayList)
		{
			MediaFile media = new MediaFile(lpcwstrFile);
			if (media.Streams.Count == 0)
			{
				return VFW_E_UNSUPPORTED_STREAM;
			}
			duration = media.Duration;
			keyFramePeriod = media.FramePeriod;
			AddFilter(new FilterBase(), lpcwstrFile);
			if (media.Form == "AVI ")
			{
				AddFilter(new Splitter(media.Streams), "AVI Splitter");
			}
			if (media.Streams.Contains("auds"))
			{
				AddFilter(new FilterBase(), "Default DirectSound Device");
				audio = true;
			}
			if (media.Streams.Contains("vids"))
			{
				// the renderer the application added, else the graph's default one
				video = (VideoRendererBase) filters.Find(f => f is VideoRendererBase);
				if (video == null)
				{
					video = new VideoRenderer();
					AddFilter(video, "Video Renderer");
				}
				video.Connect(media.Width, media.Height);
			}
			return 0;
		}

		#endregion

		#region IMediaControl and media time

		public int Run()
		{
			Rebase(true);
			return 0;
		}

		public int Pause()
		{
			Rebase(false);
			return 0;
		}

		public int Stop()
		{
			Rebase(false);
			return 0;
		}

		private long Now()
		{
			return running ? Math.Min(duration, position + (long) ((DateTime.UtcNow - since).Ticks * rate)) : position;
		}

		/// <summary>Takes the media time now as the new base and times the end of the stream.</summary>
		private void Rebase(bool run)
		{
			lock (events)
			{
				position = Now();
				since = DateTime.UtcNow;
				running = run;
				timer.Change(run ? (long) Math.Ceiling((duration - position) / 10000.0 / rate) : Timeout.Infinite, Timeout.Infinite);
			}
		}

		private void End(object state)
		{
			lock (events)
			{
				if (!running)
				{
					return;
				}
				if (Now() < duration)
				{
					Rebase(true);
					return;
				}
				events.Enqueue(EventCode.Complete);
			}
			Control window = notify;
			if (window != null)
			{
				window.BeginInvoke((MethodInvoker) delegate
				{
					// WinForms has no public post: the message goes to the window's WndProc on its own thread.
					object[] args = { Message.Create(window.Handle, notifyMessage, IntPtr.Zero, notifyData) };
					window.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, args);
				});
			}
		}

		#endregion

		#region IMediaEventEx

		/// <summary>
		/// msTimeout is ignored and the call never waits: an empty queue gives E_ABORT at once,
		/// whereas DirectShow waits up to that many milliseconds for an event before returning
		/// E_ABORT.
		/// </summary>
		public int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout)
		{
			lParam1 = lParam2 = IntPtr.Zero;
			lock (events)
			{
				lEventCode = events.Count > 0 ? events.Dequeue() : 0;
				return lEventCode == 0 ? E_ABORT : 0;
			}
		}

		public int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2)
		{
			return 0;
		}

		public int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData)
		{
			notify = Control.FromHandle(hwnd);
			notifyMessage = lMsg;
			notifyData = lInstanceData;
			return 0;
		}

		#endregion

		#region IMediaSeeking

		public int GetCapabilities(out AMSeekingSeekingCapabilities pCapabilities)
		{
			pCapabilities = duration > 0 ? AMSeekingSeekingCapabilities.CanSeekAbsolute : 0;
			return 0;
		}

		public int GetDuration(out long pDuration)
		{
			pDuration = duration;
			return 0;
		}

		public int GetCurrentPosition(out long pCurrent)
		{
			lock (events)
			{
				pCurrent = Now();
			}
			return 0;
		}

		/// <summary>
		/// pStop and dwStopFlags are ignored in this stub, so playback always runs to the end of
		/// the file, unlike DirectShow, which stops at the given stop position.
		/// </summary>
		public int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags)
		{
			if ((dwCurrentFlags & AMSeekingSeekingFlags.AbsolutePositioning) != 0)
			{
				long target = pCurrent.ToInt64();
				if ((dwCurrentFlags & AMSeekingSeekingFlags.SeekToKeyFrame) != 0 && keyFramePeriod > 0)
				{
					// every frame of an AVI without index is a key frame
					target = (target + keyFramePeriod / 2) / keyFramePeriod * keyFramePeriod;
				}
				lock (events)
				{
					position = Math.Max(0, Math.Min(duration, target));
					since = DateTime.UtcNow;
					Rebase(running);
				}
			}
			return 0;
		}

		public int SetRate(double dRate)
		{
			lock (events)
			{
				position = Now();
				since = DateTime.UtcNow;
				rate = dRate;
				Rebase(running);
			}
			return 0;
		}

		#endregion

		#region IBasicAudio

		public int put_Volume(int lVolume)
		{
			volume = lVolume;
			return audio ? 0 : E_NOINTERFACE;
		}

		public int get_Volume(out int plVolume)
		{
			plVolume = volume;
			return audio ? 0 : E_NOINTERFACE;
		}

		#endregion

		#region IBasicVideo2 and IVideoWindow: the connected video renderer's

		private int Video(Action<VideoRendererBase> action)
		{
			if (video == null)
			{
				return E_NOINTERFACE;
			}
			action(video);
			video.Changed();
			return 0;
		}

		public int GetVideoSize(out int pWidth, out int pHeight)
		{
			pWidth = video == null ? 0 : video.width;
			pHeight = video == null ? 0 : video.height;
			return video == null ? E_NOINTERFACE : 0;
		}

		public int GetPreferredAspectRatio(out int plAspectX, out int plAspectY)
		{
			// an AVI header carries no picture aspect: square pixels
			return GetVideoSize(out plAspectX, out plAspectY);
		}

		public int SetSourcePosition(int Left, int Top, int Width, int Height)
		{
			return Video(v => v.source = new System.Drawing.Rectangle(Left, Top, Width, Height));
		}

		public int SetDestinationPosition(int Left, int Top, int Width, int Height)
		{
			return Video(v => v.destination = new System.Drawing.Rectangle(Left, Top, Width, Height));
		}

		public int put_Owner(IntPtr Owner)
		{
			return Video(v => v.SetWindow(Owner));
		}

		public int put_WindowStyle(WindowStyle WindowStyle)
		{
			// The style is ignored in this stub; DirectShow's IVideoWindow applies it to the video
			// window.
			return Video(v => { });
		}

		public int put_Visible(OABool Visible)
		{
			return Video(v => v.visible = Visible != OABool.False);
		}

		public int SetWindowPosition(int Left, int Top, int Width, int Height)
		{
			return Video(v => v.window = new System.Drawing.Rectangle(Left, Top, Width, Height));
		}

		#endregion
	}

	/// <summary>Built without a worker thread on Windows; the same graph here.</summary>
	public class FilterGraphNoThread : FilterGraph
	{
	}

	/// <summary>The RIFF header of an AVI or WAVE file; no streams for anything else.</summary>
	internal class MediaFile
	{
		public List<string> Streams = new List<string>();
		public string Form;
		public int Width, Height;
		public long FramePeriod, Frames, ByteRate, DataSize;

		public MediaFile(string file)
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
			{
				if (reader.BaseStream.Length >= 12 && FourCC(reader) == "RIFF")
				{
					reader.ReadUInt32();
					Form = FourCC(reader);
					if (Form == "AVI " || Form == "WAVE")
					{
						Read(reader, reader.BaseStream.Length);
					}
				}
			}
		}

		/// <summary>In 100 ns units.</summary>
		public long Duration
		{
			get { return Form == "AVI " ? Frames * FramePeriod : DataSize * TimeSpan.TicksPerSecond / ByteRate; }
		}

		private static string FourCC(BinaryReader reader)
		{
			return Encoding.ASCII.GetString(reader.ReadBytes(4));
		}

		private void Read(BinaryReader reader, long end)
		{
			while (reader.BaseStream.Position + 8 <= end)
			{
				string id = FourCC(reader);
				long size = reader.ReadUInt32();
				long next = reader.BaseStream.Position + size + (size & 1);
				if (id == "LIST" && FourCC(reader) != "movi")
				{
					Read(reader, Math.Min(next, end));
				}
				else if (id == "avih")
				{
					FramePeriod = reader.ReadInt32() * 10L;
					reader.ReadBytes(12);
					Frames = reader.ReadInt32();
					reader.ReadBytes(12);
					Width = reader.ReadInt32();
					Height = reader.ReadInt32();
				}
				else if (id == "strh")
				{
					Streams.Add(FourCC(reader));
				}
				else if (id == "fmt ")
				{
					reader.ReadBytes(8);
					ByteRate = reader.ReadInt32();
					Streams.Add("auds");
				}
				else if (id == "data")
				{
					DataSize = size;
				}
				reader.BaseStream.Position = next;
			}
		}
	}
}
