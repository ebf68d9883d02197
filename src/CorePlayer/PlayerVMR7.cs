using DirectShowLib;

namespace CorePlayer
{
	/// <summary>
	/// Implements a Video Player using the VMR7 Video Renderer in windowed mode.
	/// </summary>
	public class PlayerVMR7 : PlayerBase
	{
		public PlayerVMR7() : base()
		{
		}

		protected override void InitFilterGraph()
		{
			base.InitFilterGraph();

			videoRenderer = new VideoMixingRenderer() as IBaseFilter;
			((IVMRFilterConfig) videoRenderer).SetRenderingMode(VMRMode.Windowed);
			// ApplyVideoPosition sets source and destination rectangles itself.
			((IVMRAspectRatioControl) videoRenderer).SetAspectRatioMode(VMRAspectRatioMode.None);

			videoRendererName = "VMR7 Video Renderer";
			filterGraph.AddFilter(videoRenderer, videoRendererName);
		}
	}
}
