/*
 * Holds the name, pin, id, type and active flag of one media stream as public fields, with no
 * checks.
 */
namespace CorePlayer
{
	/// <summary>
	/// Summary description for StreamInfo.
	/// </summary>
	public class StreamInfo
	{
		public StreamInfo()
		{
		}

		public StreamInfo(string name, int id, StreamType type, bool active)
		{
			Name = name;
			Id = id;			
			Type = type;
			Active = active;
		}
		
		public string Name;
		public string Pin;
		public int Id;
		public StreamType Type;
		public bool Active;
	}
}
