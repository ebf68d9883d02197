namespace FFMediaPlayer
{
	/// <summary>
	/// Kind of a playlist entry, from its extension (Playlist.GetFileType).
	/// </summary>
	public enum FileType
	{
		Unknown = 0,
		Audio = 1,
		Video = 2,
		Image = 3,
		Playlist = 4
	}

	/// <summary>
	/// What the main window does when a video is opened (Settings.OpenVideoSize).
	/// </summary>
	public enum PlayerSizing
	{
		KeepZoom = 0,
		OriginalSize = 1,
		Fullscreen = 2
	}

	/// <summary>
	/// How the video frame fits into its window (Settings.SizingWindowed, SizingFullscreen):
	/// Fit shows the whole frame with black bars, Crop fills the window and cuts the overflow,
	/// Stretch fills the window ignoring the aspect ratio.
	/// </summary>
	public enum VideoSizing
	{
		Fit = 0,
		Crop = 1,
		Stretch = 2
	}

	/// <summary>
	/// The DirectShow video renderer (Settings.VideoRendererInt); Default is the graph's own.
	/// </summary>
	public enum VideoRenderer
	{
		VMR7 = 0,
		VMR9 = 1,
		EVR = 2,
		Default = 3
	}
}
