/*
 * Kind of stream in StreamInfo; ReadStreams assigns only Video, Audio and Subtitle.
 */
namespace CorePlayer
{
	public enum StreamType
	{
		Video,
		Audio,
		Subtitle,
		HiddenSubtitle,
		DirectVobSub
	}
}
