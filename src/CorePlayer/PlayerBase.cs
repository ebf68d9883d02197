/*
 * Wraps a DirectShow filter graph for one file at a time. Open drops the previous graph and has
 * InitFilterGraph build a new one, to which subclasses add their renderer. It then renders the
 * file, reads size, aspect, audio and streams, reapplies the kept volume, speed, aspect and
 * overscan, and runs the graph. Video goes to one of two controls, windowed or fullscreen, and a
 * resize of the active one recomputes a VideoFrame and hands it to ApplyVideoPosition. Graph
 * events are posted to the top-level window as WM_GRAPHNOTIFY and drained through GetEvent. User
 * settings live in fields, so they persist between files and reach a graph only once one exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DirectShowLib;
using FFMediaPlayer;

namespace CorePlayer
{
	/// <summary>
	/// Plays a file through a DirectShow graph. This class uses the graph's default video renderer,
	/// drawing into Window through IVideoWindow; the subclasses add their own renderer in
	/// InitFilterGraph. Positions and durations are in 100 ns units.
	/// </summary>
	public class PlayerBase
	{
		/// <summary>
		/// Shows a modal property sheet for the given objects and page CLSIDs; ShowProperties
		/// passes a single filter.
		/// </summary>
		[DllImport("oleaut32.dll", CharSet = CharSet.Unicode)]
		private static extern int OleCreatePropertyFrame(IntPtr hwndOwner, int x, int y, string lpszCaption, int cObjects, [MarshalAs(UnmanagedType.Interface)] ref object ppUnk, int cPages, IntPtr lpPageClsID, int lcid, int dwReserved, IntPtr lpvReserved);

		/// <summary>
		/// WM_APP + 1; the top-level window must call GetEvent on this message until it returns -1.
		/// </summary>
		protected const int WM_GRAPHNOTIFY = 0x8000 + 1;

		protected IFilterGraph2 filterGraph;
		protected IMediaControl mediaControl;
		protected IMediaEventEx mediaEventEx;
		protected IMediaSeeking mediaSeeking;
		protected IBasicAudio basicAudio;
		protected IBasicVideo2 basicVideo;
		protected IVideoWindow videoWindow;
		protected IBaseFilter videoRenderer;
		protected string videoRendererName;
		protected string videoPin;
		protected Control control;
		protected Control fscontrol;
		/// <summary>
		/// Until the first VideoSizeChanged, this empty frame keeps its pixel aspect of 1.
		/// </summary>
		protected VideoFrame videoFrame = new VideoFrame();
		protected bool changeDisplay;
		protected bool useYUV;

		private IAMStreamSelect streamSelect;
		private bool fullscreen, visible = true, mute, hideCursor;
		/// <summary>
		/// 0 is full volume in DirectShow's attenuation scale; an aspectRatio of 0 means none
		/// chosen yet, so Open takes the video's own.
		/// </summary>
		private int volume;
		private double speed = 1, aspectRatio;
		private float overscan;

		public PlayerBase()
		{
		}

		/// <summary>
		/// Must run before Open, because InitFilterGraph uses control.TopLevelControl and Window
		/// reads both controls.
		/// </summary>
		public void Initialize(Control windowed, Control fullscreen)
		{
			control = windowed;
			fscontrol = fullscreen;
			control.Resize += new EventHandler(Window_Resize);
			fscontrol.Resize += new EventHandler(Window_Resize);
		}

		private void Window_Resize(object sender, EventArgs e)
		{
			// Both controls report resizes, but only the one currently showing video is refitted.
			if (sender == Window)
			{
				VideoSizeChanged();
			}
		}

		public MediaStatus Status { get; set; }
		public StreamInfos Streams { get; private set; } = new StreamInfos();
		public bool KeepAspectRatio { get; set; }
		public bool KeepOverscan { get; set; }
		public bool HasVideo { get; private set; }
		public bool HasAudio { get; private set; }
		public string Title { get; private set; }
		public long Duration { get; private set; }
		public int VideoWidth { get; private set; }
		public int VideoHeight { get; private set; }
		public double VideoAspectRatio { get; private set; }

		public bool UseYUV
		{
			get { return useYUV; }
			set { useYUV = value; }
		}

		/// <summary>
		/// The control the video is drawn into.
		/// </summary>
		public Control Window
		{
			get { return Fullscreen ? fscontrol : control; }
		}

		public virtual bool Fullscreen
		{
			get { return fullscreen; }
			set { fullscreen = value; }
		}

		/// <summary>
		/// The base graph has no renderer added, so RenderFile picks the default; overrides call
		/// this first and add their renderer before Open's RenderFile so the graph uses it.
		/// </summary>
		protected virtual void InitFilterGraph()
		{
			filterGraph = (IFilterGraph2) new FilterGraph();
			mediaControl = (IMediaControl) filterGraph;
			mediaEventEx = (IMediaEventEx) filterGraph;
			mediaEventEx.SetNotifyWindow(control.TopLevelControl.Handle, WM_GRAPHNOTIFY, IntPtr.Zero);
		}

		/// <summary>
		/// Builds a new graph for the file and runs it. A file the graph cannot render throws.
		/// </summary>
		public void Open(string file)
		{
			// The old graph's events and video window are detached before a new graph replaces it.
			CloseGraph();
			InitFilterGraph();
			// These are further interfaces of the same graph object, not new objects.
			mediaSeeking = (IMediaSeeking) filterGraph;
			basicAudio = (IBasicAudio) filterGraph;
			basicVideo = (IBasicVideo2) filterGraph;
			videoWindow = (IVideoWindow) filterGraph;
			// A failure throws here, before any property below is set, leaving Status Stopped and
			// HasVideo false from CloseGraph.
			DsError.ThrowExceptionForHR(filterGraph.RenderFile(file, null));

			OnLengthChanged();
			int width, height, x, y;
			// GetVideoSize fails with a negative HRESULT when no video is rendered, which serves
			// as the video test.
			HasVideo = basicVideo.GetVideoSize(out width, out height) >= 0;
			VideoWidth = width;
			VideoHeight = height;
			basicVideo.GetPreferredAspectRatio(out x, out y);
			// The preferred ratio x:y becomes a double; for example 16 and 9 give about 1.778.
			VideoAspectRatio = HasVideo ? (double) x / y : 0;
			// A failing get_Volume means the graph has no audio renderer.
			HasAudio = basicAudio.get_Volume(out x) >= 0;
			Title = Path.GetFileName(file);
			ReadStreams();

			if (HasVideo)
			{
				InitVideo();
			}
			// Reassigning pushes the stored values into the new graph, since the setters touch the
			// graph only when it exists.
			Volume = volume;
			Speed = speed;
			// A chosen ratio carries over to the next file only with KeepAspectRatio set and a
			// nonzero value.
			if (!KeepAspectRatio || aspectRatio == 0)
			{
				aspectRatio = VideoAspectRatio;
			}
			if (!KeepOverscan)
			{
				overscan = 0;
			}
			VideoSizeChanged();
			Resume();
		}

		/// <summary>
		/// Stops the graph, stops event posting, and hides and unparents the video window so the
		/// old renderer no longer draws into the control.
		/// </summary>
		private void CloseGraph()
		{
			if (filterGraph != null)
			{
				mediaControl.Stop();
				mediaEventEx.SetNotifyWindow(IntPtr.Zero, 0, IntPtr.Zero);
				videoWindow.put_Visible(OABool.False);
				videoWindow.put_Owner(IntPtr.Zero);
				filterGraph = null;
			}
			streamSelect = null;
			Streams = new StreamInfos();
			HasVideo = HasAudio = false;
			Status = MediaStatus.Stopped;
		}

		/// <summary>
		/// Fetches one filter per Next call until it stops returning 0; without a graph the list is
		/// empty.
		/// </summary>
		private List<IBaseFilter> Filters()
		{
			List<IBaseFilter> filters = new List<IBaseFilter>();
			IEnumFilters filterEnum;
			IBaseFilter[] filter = new IBaseFilter[1];
			int fetched;
			if (filterGraph != null)
			{
				filterGraph.EnumFilters(out filterEnum);
				while (filterEnum.Next(1, filter, out fetched) == 0)
				{
					filters.Add(filter[0]);
				}
			}
			return filters;
		}

		/// <summary>
		/// streamSelect ends up as the last filter found that has IAMStreamSelect; each stream's id
		/// is its index within its own filter, and SelectStream enables that index on streamSelect.
		/// </summary>
		private void ReadStreams()
		{
			foreach (IBaseFilter filter in Filters())
			{
				IAMStreamSelect select = filter as IAMStreamSelect;
				if (select != null)
				{
					streamSelect = select;
					int count;
					select.Count(out count);
					for (int i = 0; i < count; i++)
					{
						AMMediaType type;
						AMStreamSelectInfoFlags flags;
						int lcid, group;
						string name;
						object obj, unk;
						select.Info(i, out type, out flags, out lcid, out group, out name, out obj, out unk);
						// Any major type other than video or audio is classed as Subtitle.
						StreamType streamType = type.majorType == MediaType.Video ? StreamType.Video : type.majorType == MediaType.Audio ? StreamType.Audio : StreamType.Subtitle;
						Streams.AddStream(new StreamInfo(name, i, streamType, (flags & AMStreamSelectInfoFlags.Enabled) != 0));
					}
				}
			}
		}

		/// <summary>
		/// Requires that Open found a filter with IAMStreamSelect, since streamSelect is null
		/// otherwise.
		/// </summary>
		public void SelectStream(StreamInfo stream)
		{
			streamSelect.Enable(stream.Id, AMStreamSelectEnableFlags.Enable);
			Streams.SetActiveStream(stream);
		}

		/// <summary>
		/// Names of the graph's filters that have property pages.
		/// </summary>
		public List<string> PropertyPages
		{
			get
			{
				List<string> pages = new List<string>();
				foreach (IBaseFilter filter in Filters())
				{
					if (filter is ISpecifyPropertyPages)
					{
						FilterInfo info;
						filter.QueryFilterInfo(out info);
						pages.Add(info.achName);
					}
				}
				return pages;
			}
		}

		/// <summary>
		/// name must match one returned by PropertyPages; the page CLSID array from GetPages is
		/// task memory and is freed once the modal frame closes.
		/// </summary>
		public void ShowProperties(string name)
		{
			IBaseFilter filter;
			DsCAUUID pages;
			filterGraph.FindFilterByName(name, out filter);
			((ISpecifyPropertyPages) filter).GetPages(out pages);
			object unknown = filter;
			OleCreatePropertyFrame(Window.Handle, 0, 0, name, 1, ref unknown, pages.cElems, pages.pElems, 0, 0, IntPtr.Zero);
			Marshal.FreeCoTaskMem(pages.pElems);
		}

		/// <summary>
		/// The next queued graph event, or -1 when there is none.
		/// </summary>
		public int GetEvent()
		{
			EventCode code;
			IntPtr param1, param2;
			// A timeout of 0 keeps the call from blocking; a failing GetEvent, as on an empty
			// queue, gives -1.
			if (filterGraph == null || mediaEventEx.GetEvent(out code, out param1, out param2, 0) < 0)
			{
				return -1;
			}
			// Each event's parameters are freed at once, so callers receive only the code.
			mediaEventEx.FreeEventParams(code, param1, param2);
			return (int) code;
		}

		/// <summary>
		/// Graph events go to the top-level window again (after minimize and restore).
		/// </summary>
		public void RegisterEvents()
		{
			if (filterGraph != null)
			{
				mediaEventEx.SetNotifyWindow(control.TopLevelControl.Handle, WM_GRAPHNOTIFY, IntPtr.Zero);
			}
		}

		public void Resume()
		{
			// The screen saver is held off only while video plays, and Pause and Stop restore it.
			mediaControl.Run();
			Status = MediaStatus.Playing;
			if (HasVideo)
			{
				ScreenSaverPreventer.DisableScreenSaving();
			}
		}

		public void Pause()
		{
			mediaControl.Pause();
			Status = MediaStatus.Paused;
			ScreenSaverPreventer.RestoreScreenSaving();
		}

		/// <summary>
		/// Stops the graph and hides the video; the position stays for CurrentPosition.
		/// </summary>
		public void Stop()
		{
			if (filterGraph != null)
			{
				mediaControl.Stop();
				if (HasVideo)
				{
					HideVideo();
				}
			}
			// With HasVideo false, VideoSizeChanged and Visible leave the video window alone until
			// the next Open.
			HasVideo = false;
			Status = MediaStatus.Stopped;
			ScreenSaverPreventer.RestoreScreenSaving();
		}

		public void Seek(long position)
		{
			Seek(position, AMSeekingSeekingFlags.AbsolutePositioning);
		}

		private void Seek(long position, AMSeekingSeekingFlags flags)
		{
			if (filterGraph != null)
			{
				// Only the start position moves; NoPositioning leaves the stop position as it was.
				mediaSeeking.SetPositions(new DsLong(position), flags, null, AMSeekingSeekingFlags.NoPositioning);
			}
		}

		public void SeekSkip(int seconds)
		{
			// TicksPerSecond is 10,000,000, the same 100 ns unit as DirectShow; from 95 s,
			// SeekSkip(-10) seeks to 85 s.
			Seek(CurrentPosition + seconds * TimeSpan.TicksPerSecond);
		}

		public long CurrentPosition
		{
			get
			{
				long position = 0;
				if (filterGraph != null)
				{
					mediaSeeking.GetCurrentPosition(out position);
				}
				return position;
			}
			set { Seek(value); }
		}

		public double RelativePosition
		{
			// A Duration of 0, before Open or when unknown, yields 0 rather than a division.
			get { return Duration > 0 ? (double) CurrentPosition / Duration : 0; }
			set { Seek((long) (value * Duration)); }
		}

		/// <summary>
		/// Seeks to the key frame nearest to the position.
		/// </summary>
		public double RelativePositionKeyframe
		{
			get { return RelativePosition; }
			set { Seek((long) (value * Duration), AMSeekingSeekingFlags.AbsolutePositioning | AMSeekingSeekingFlags.SeekToKeyFrame); }
		}

		/// <summary>
		/// The time at a fraction of the duration, in whole seconds (00:00:00).
		/// </summary>
		public string GetRelativeTime(double relativePosition)
		{
			// Truncates to whole seconds: 0.5 of 1,234,567,890 ticks is 617,283,945 ticks, which
			// becomes 61 s and prints as 00:01:01.
			return new TimeSpan((long) (relativePosition * Duration) / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond).ToString();
		}

		public bool CanSeek
		{
			get
			{
				AMSeekingSeekingCapabilities capabilities = 0;
				if (filterGraph != null)
				{
					mediaSeeking.GetCapabilities(out capabilities);
				}
				// Without a graph the capabilities stay 0, so the result is false.
				return (capabilities & AMSeekingSeekingCapabilities.CanSeekAbsolute) != 0;
			}
		}

		/// <summary>
		/// Needs mediaSeeking, which Open sets before calling this.
		/// </summary>
		public void OnLengthChanged()
		{
			long duration;
			mediaSeeking.GetDuration(out duration);
			Duration = duration;
		}

		/// <summary>
		/// The playback rate, 1 is normal speed.
		/// </summary>
		public double Speed
		{
			get { return speed; }
			set
			{
				speed = value;
				if (filterGraph != null)
				{
					// Without a graph the rate is only stored, and Open applies it later.
					mediaSeeking.SetRate(value);
				}
			}
		}

		/// <summary>
		/// DirectShow's attenuation: -10000 (silent) to 0 (full).
		/// </summary>
		public int Volume
		{
			get { return volume; }
			set
			{
				volume = value;
				if (filterGraph != null)
				{
					// Muting sends -10000 but keeps volume, so a volume of -2000 returns as -2000
					// on unmute.
					basicAudio.put_Volume(mute ? -10000 : volume);
				}
			}
		}

		/// <summary>
		/// Mutes without losing the volume that comes back on unmute.
		/// </summary>
		public bool Mute
		{
			get { return mute; }
			set
			{
				mute = value;
				Volume = volume;
			}
		}

		public double AspectRatio
		{
			get { return aspectRatio; }
			set
			{
				aspectRatio = value;
				VideoSizeChanged();
			}
		}

		/// <summary>
		/// The fraction cut from each edge of the picture.
		/// </summary>
		public float Overscan
		{
			get { return overscan; }
			set
			{
				overscan = value;
				VideoSizeChanged();
			}
		}

		public void SetDefaultAspect()
		{
			AspectRatio = VideoAspectRatio;
		}

		public void SetPixelAspect()
		{
			// Treats pixels as square, so 720 by 576 gives 1.25.
			AspectRatio = (double) VideoWidth / VideoHeight;
		}

		/// <summary>
		/// Computes the frame for the current window and sizing mode and hands it to the renderer.
		/// </summary>
		public void VideoSizeChanged()
		{
			if (HasVideo)
			{
				// Windowed and fullscreen each have their own sizing setting.
				VideoSizing sizing = Fullscreen ? Settings.VideoSizingFullscreen : Settings.VideoSizingWindowed;
				// The pixel aspect is display aspect times height over width: 16:9 at 720 by 576
				// gives about 1.778 × 576 / 720 ≈ 1.42.
				videoFrame = new VideoFrame(VideoWidth, VideoHeight, aspectRatio, overscan, VideoAspectRatio * VideoHeight / VideoWidth, Window.ClientSize, sizing);
				ApplyVideoPosition(videoFrame);
			}
		}

		/// <summary>
		/// DsRect holds edges, while IBasicVideo2 takes left, top, width and height, hence the
		/// subtractions; the video window then covers the whole Window.
		/// </summary>
		protected virtual void ApplyVideoPosition(VideoFrame videoFrame)
		{
			DsRect source = videoFrame.SourceRectangle;
			DsRect destination = videoFrame.DestinationRectangle;
			basicVideo.SetSourcePosition(source.left, source.top, source.right - source.left, source.bottom - source.top);
			basicVideo.SetDestinationPosition(destination.left, destination.top, destination.right - destination.left, destination.bottom - destination.top);
			videoWindow.SetWindowPosition(0, 0, Window.Width, Window.Height);
		}

		protected virtual void InitVideo()
		{
			// Making the video window a child of the current Window lets it move and clip with
			// that control.
			videoWindow.put_Owner(Window.Handle);
			videoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipSiblings | WindowStyle.ClipChildren);
		}

		/// <summary>
		/// The owner is set again because Fullscreen may have switched which control Window
		/// returns.
		/// </summary>
		protected virtual void ShowVideo()
		{
			videoWindow.put_Owner(Window.Handle);
			videoWindow.put_Visible(OABool.True);
		}

		protected virtual void HideVideo()
		{
			videoWindow.put_Visible(OABool.False);
		}

		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				if (HasVideo)
				{
					if (value)
					{
						ShowVideo();
					}
					else
					{
						HideVideo();
					}
				}
			}
		}

		public bool Hidden
		{
			get { return !Visible; }
			set { Visible = !value; }
		}

		/// <summary>
		/// Between BeginChangeDisplay and EndChangeDisplay the video window is being switched.
		/// </summary>
		public virtual void BeginChangeDisplay()
		{
			changeDisplay = true;
		}

		/// <summary>
		/// The video is reshown in the now-current Window and refitted to its size.
		/// </summary>
		public virtual void EndChangeDisplay()
		{
			changeDisplay = false;
			if (HasVideo && Visible)
			{
				ShowVideo();
				VideoSizeChanged();
			}
		}

		/// <summary>
		/// The windowed renderers repaint their own window.
		/// </summary>
		public virtual void OnWmPaint()
		{
		}

		public void Repaint()
		{
			OnWmPaint();
		}

		public virtual bool HideCursor
		{
			get { return hideCursor; }
			set
			{
				// Cursor.Hide and Show adjust a display counter, so the guard keeps one call per
				// change in state.
				if (hideCursor != value)
				{
					hideCursor = value;
					if (value)
					{
						Cursor.Hide();
					}
					else
					{
						Cursor.Show();
					}
				}
			}
		}
	}
}
