/*
 * Builds a DirectShow graph around a VMR-9 renderer in windowed mode and places its video within
 * the host window. InitFilterGraph creates the graph, configures the renderer and adds it to the
 * graph. It takes the control and event interfaces from the same graph object and records the id
 * of the renderer's first pin. ApplyVideoPosition later maps a frame's source and destination
 * rectangles onto the basic video and window interfaces.
 */
using System;
using System.Drawing.Imaging;
using DirectShowLib;
using DirectShowLib.SBE;

namespace CorePlayer
{	
	/// <summary>
	/// Implements a Video Player using the VMR9 Video Renderer.
	/// </summary>
	public class PlayerVMR9 : PlayerBase
	{
			
		public PlayerVMR9() : base()
		{			
		}
						
		protected override void InitFilterGraph()
		{ 
			filterGraph = (IFilterGraph2) new FilterGraphNoThread();
		
			videoRenderer = new VideoMixingRenderer9() as IBaseFilter;

			// Set the VMR9 for windowed operation
			IVMRFilterConfig9 config9 = videoRenderer as IVMRFilterConfig9;			
			config9.SetNumberOfStreams(1);
			config9.SetRenderingMode(VMR9Mode.Windowed);			
			config9.SetRenderingPrefs(VMR9RenderPrefs.DoNotRenderBorder);

			IVMRAspectRatioControl9 aspectRatioControl = videoRenderer as IVMRAspectRatioControl9;
			aspectRatioControl.SetAspectRatioMode(VMRAspectRatioMode.None);

			if(useYUV)
			{						
				((IVMRMixerControl9) videoRenderer).SetMixingPrefs(VMR9MixerPrefs.NoDecimation | VMR9MixerPrefs.BiLinearFiltering | VMR9MixerPrefs.RenderTargetYUV);
			}
						
			IVMRDeinterlaceControl9 deinterlaceControl = videoRenderer as IVMRDeinterlaceControl9;			
			deinterlaceControl.SetDeinterlacePrefs(VMR9DeinterlacePrefs.NextBest);							

			videoRendererName = "VMR9 Video Renderer";
			filterGraph.AddFilter(videoRenderer, videoRendererName);			
								
			mediaControl = (IMediaControl) filterGraph;
		
			mediaEventEx = (IMediaEventEx) filterGraph;
			// Graph events are posted to the top-level window as WM_GRAPHNOTIFY, so control must
			// already sit in a form when this runs.
			mediaEventEx.SetNotifyWindow(control.TopLevelControl.Handle, WM_GRAPHNOTIFY, IntPtr.Zero);

			IEnumPins pinEnum = null;
			IPin[] pins = new IPin[1];
			int pinsFetched = 0;		
			videoRenderer.EnumPins(out pinEnum);			
			pinEnum.Next(1, pins, out pinsFetched);
			// If the renderer yields no pin, videoPin is left unchanged.
			if(pins[0] != null)
			{
				pins[0].QueryId(out videoPin);
			}					
		}

		protected override void ApplyVideoPosition(VideoFrame videoFrame)
		{			
			IVMRAspectRatioControl9 aspectRatioControl = videoRenderer as IVMRAspectRatioControl9;
			// Aspect correction is switched off again before each placement, so the rectangles
			// below are used as given.
			aspectRatioControl.SetAspectRatioMode(VMRAspectRatioMode.None);			
			
			DsRect source = videoFrame.SourceRectangle;
			DsRect destination = videoFrame.DestinationRectangle;
				
			if(source != null)
			{
				// The aspect factor multiplies the width, right less left.
				// Example: aspect 1.5, left 0, right 640 gives width 960.
				basicVideo.SetSourcePosition(source.left, source.top, (int) (videoFrame.VideoPixelAspect * (source.right- source.left)), source.bottom - source.top);				
			}

			if(destination != null)
			{						
				basicVideo.SetDestinationPosition(destination.left, destination.top, destination.right - destination.left, destination.bottom - destination.top);			
				// The video window fills the whole host window from its origin; the destination
				// rectangle places the picture within it.
				videoWindow.SetWindowPosition(0, 0, Window.Width, Window.Height);	
			}
		}
	}
}
