/*
 * Playback state held in PlayerBase.Status, set by Resume, Pause and Stop.
 */
namespace CorePlayer
{
	public enum MediaStatus
	{
		Stopped,
		Paused,
		Playing
	}
}
