using System;
using System.Drawing;
using DirectShowLib;
using FFMediaPlayer;

namespace CorePlayer
{
	/// <summary>
	/// Where the video goes: the part of the picture left after overscan (in pixels and as
	/// fractions) and the rectangle in the window it is drawn to, fitted by the sizing mode.
	/// </summary>
	public class VideoFrame
	{
		public DsRect SourceRectangle;
		public DsRect DestinationRectangle;
		public RectangleF SourceRectangleNormalized;
		public double VideoPixelAspect = 1;

		public VideoFrame()
		{
		}

		public VideoFrame(int width, int height, double aspectRatio, float overscan, double pixelAspect, Size window, VideoSizing sizing)
		{
			int x = (int) (width * overscan);
			int y = (int) (height * overscan);
			SourceRectangle = new DsRect(x, y, width - x, height - y);
			SourceRectangleNormalized = new RectangleF(overscan, overscan, 1 - 2 * overscan, 1 - 2 * overscan);
			VideoPixelAspect = pixelAspect;

			// Fit shrinks the side that overflows, Crop grows the side that falls short.
			int w = window.Width;
			int h = window.Height;
			if (sizing != VideoSizing.Stretch)
			{
				if ((w > h * aspectRatio) == (sizing == VideoSizing.Fit))
				{
					w = (int) Math.Round(h * aspectRatio);
				}
				else
				{
					h = (int) Math.Round(w / aspectRatio);
				}
			}
			int left = (window.Width - w) / 2;
			int top = (window.Height - h) / 2;
			DestinationRectangle = new DsRect(left, top, left + w, top + h);
		}
	}
}
