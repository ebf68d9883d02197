/*
 * Loads the toolbar and menu images from the assembly's embedded resources.
 */
using System.Drawing;

namespace FFMediaPlayer.Properties
{
	/// <summary>
	/// The toolbar and menu images, embedded from the PNG files beside this file.
	/// </summary>
	internal class Resources
	{
		private static Bitmap Get(string name)
		{
			// For "play" the resource name is FFMediaPlayer.Properties.play.png; every property
			// read builds a new Bitmap, and a missing resource makes the constructor throw.
			return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("FFMediaPlayer.Properties." + name + ".png"));
		}

		internal static Bitmap close { get { return Get("close"); } }
		internal static Bitmap full { get { return Get("full"); } }
		internal static Bitmap minimize { get { return Get("minimize"); } }
		internal static Bitmap mute { get { return Get("mute"); } }
		internal static Bitmap open { get { return Get("open"); } }
		internal static Bitmap pause { get { return Get("pause"); } }
		internal static Bitmap play { get { return Get("play"); } }
		internal static Bitmap skipff { get { return Get("skipff"); } }
		internal static Bitmap skiprw { get { return Get("skiprw"); } }
		internal static Bitmap stop { get { return Get("stop"); } }
	}
}
