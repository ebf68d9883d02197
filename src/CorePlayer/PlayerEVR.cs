/*
 * Plays video through DirectShow's Enhanced Video Renderer, building on PlayerBase.
 * InitFilterGraph creates the graph and renderer, gets the renderer's IMFVideoDisplayControl,
 * binds it to the windowed or fullscreen control, adds the renderer to the graph and routes graph
 * events to the top-level window. Later overrides share that display control: BeginChangeDisplay
 * and HideVideo detach it from its window, while EndChangeDisplay and ShowVideo reattach it and
 * reapply the frame position. Painting and positioning are skipped while changeDisplay is set.
 */
using System;
using DirectShowLib;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace CorePlayer {
  public class PlayerEVR : PlayerBase, IDisposable {
    /// <summary>
    /// Null until InitFilterGraph runs; of the members here, only OnWmPaint checks for null before
    /// using it.
    /// </summary>
    IMFVideoDisplayControl videoDisplayControl = null;
    /// <summary>
    /// Remembers the last state sent to ShowCursor, because Win32 keeps a show/hide counter and
    /// repeated calls with the same value would keep moving it.
    /// </summary>
    private bool hideCursor = false;

    
    [DllImport("user32.dll")]
    private static extern void ShowCursor(OABool show);
    

    public PlayerEVR() {
     
    }

    protected override void InitFilterGraph() {
      filterGraph = new FilterGraphNoThread() as IFilterGraph2;
      videoRenderer = new EnhancedVideoRenderer() as IBaseFilter;
      videoRendererName = "Enhanced Video Renderer";

      object service;
      Guid riid = typeof(IMFVideoDisplayControl).GUID;
      // The display control is a service of the renderer, not an interface on the filter itself,
      // so it is fetched through IMFGetService with the render service id.
      int hr = (videoRenderer as IMFGetService).GetService(ref MFServiceIdentifiers.MR_VIDEO_RENDER_SERVICE, ref riid, out service);
      DsError.ThrowExceptionForHR(hr);
      videoDisplayControl = (IMFVideoDisplayControl)service;

      // Set up the renderer and resizer
      hr = videoDisplayControl.SetVideoWindow(Fullscreen ? fscontrol.Handle : control.Handle);
      DsError.ThrowExceptionForHR(hr);


      // Starts with no aspect correction, so the video is stretched to fill the destination
      // rectangle.
      SetAspectRatioMode(false);

      hr = filterGraph.AddFilter(videoRenderer, videoRendererName);

      mediaControl = (IMediaControl)filterGraph;
      mediaEventEx = (IMediaEventEx)filterGraph;
      
      // Graph events go as WM_GRAPHNOTIFY messages to the top-level form, not to the video
      // control.
      mediaEventEx.SetNotifyWindow(control.TopLevelControl.Handle, WM_GRAPHNOTIFY, IntPtr.Zero);


      IEnumPins pinEnum = null;
      IPin[] pins = new IPin[1];
      int pinsFetched = 0;

      

      videoRenderer.EnumPins(out pinEnum);

      // Only the first pin is requested; if none comes back, pins[0] stays null and videoPin keeps
      // its previous value.
      pinEnum.Next(1, pins, out pinsFetched);
    
      if (pins[0] != null) {
        pins[0].QueryId(out videoPin);
      }
    }




    protected override void ApplyVideoPosition(VideoFrame videoFrame) {

      // During a display change the renderer has no window, so positioning waits until
      // EndChangeDisplay reapplies it.
      if (!changeDisplay) {
        videoDisplayControl.SetVideoPosition(new MFVideoNormalizedRect(videoFrame.SourceRectangleNormalized), videoFrame.DestinationRectangle);
        // Needed to avoid flickering when we set the OnPaint event
        OnWmPaint();
        
      }

    }

    protected override void InitVideo() {
      base.InitVideo();
      int hr = videoDisplayControl.SetVideoWindow(Fullscreen ? fscontrol.Handle : control.Handle);
      DsError.ThrowExceptionForHR(hr);
    }

    public override bool Fullscreen {
      get {
        return base.Fullscreen;
      }
      set {
        base.Fullscreen = value;
        
      }
    }

    

    DateTime nextSizeCheck = DateTime.Now;

    public override void  OnWmPaint() {
      
      if (!changeDisplay && Visible && HasVideo && videoDisplayControl != null) {
        

        videoDisplayControl.RepaintVideo();

      }
      
    }

    

    public override void  BeginChangeDisplay() {
      base.BeginChangeDisplay();
      // Detaches the renderer before the switch; EndChangeDisplay reattaches it to whichever
      // control Fullscreen then selects.
      videoDisplayControl.SetVideoWindow(IntPtr.Zero);
    }

    public override void EndChangeDisplay() {
      videoDisplayControl.SetVideoWindow(Fullscreen ? fscontrol.Handle : control.Handle);
      videoDisplayControl.SetVideoPosition(new MFVideoNormalizedRect(videoFrame.SourceRectangleNormalized), videoFrame.DestinationRectangle);
      base.EndChangeDisplay();
    }

    protected override void ShowVideo() {
      videoDisplayControl.SetVideoWindow(Fullscreen ? fscontrol.Handle : control.Handle);
      videoDisplayControl.SetVideoPosition(new MFVideoNormalizedRect(videoFrame.SourceRectangleNormalized), videoFrame.DestinationRectangle);
    }

    protected override void HideVideo() {
      videoDisplayControl.SetVideoWindow(IntPtr.Zero);
    }

    public void SetAspectRatioMode(bool letterBox) {
      if (letterBox) {
        // Keeping both picture and pixel aspect letterboxes the video inside the destination
        // rectangle instead of stretching it.
        videoDisplayControl.SetAspectRatioMode(MFVideoAspectRatioMode.MFVideoARMode_PreservePicture | MFVideoAspectRatioMode.MFVideoARMode_PreservePixel);
      }
      else {
        videoDisplayControl.SetAspectRatioMode(MFVideoAspectRatioMode.MFVideoARMode_None);
      }
    }


    #region IBasePlayer Members

    public override bool HideCursor {
      get {
        return hideCursor;
      }
      set {
        if (hideCursor != value) {
          hideCursor = value;
          if (hideCursor) {
            ShowCursor(OABool.False);
          }
          else {
            ShowCursor(OABool.True);
          }
        }
      }
    }
   

    #endregion


    #region IDisposable Members

    public void Dispose() {
      // Releases the runtime wrapper of the display control obtained in InitFilterGraph.
      Marshal.ReleaseComObject(videoDisplayControl);
    }

    #endregion
  }
}
