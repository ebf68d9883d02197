/*
 * Keeps the streams of one media item in insertion order, names unnamed ones by type and count,
 * and marks streams of a type active or inactive; GetActiveStream returns the first active one of
 * a type.
 */
using System.Collections;

namespace CorePlayer
{
	/// <summary>
	/// Summary description for StreamInfos.
	/// </summary>
	public class StreamInfos
	{
		public StreamInfos()
		{
			streams = new System.Collections.ArrayList();
		}

		private ArrayList streams;
		private bool isAMStreamSelect = true;
		private string filter = string.Empty;

		public void AddStream(StreamInfo stream)
		{
			streams.Add(stream);

			if(stream.Name == null || stream.Name == string.Empty)
			{
				string typeName = "Unknown Stream ";
				// Counted after the add, so it includes this stream: the first unnamed audio
				// stream added to an empty list becomes "Audio Stream 1". Named streams of the
				// type are counted too.
				int count = GetStreamCount(stream.Type);

				switch (stream.Type)
				{
					case(StreamType.Video):
						typeName = "Video Stream ";
						break;

					case(StreamType.Audio):
						typeName = "Audio Stream ";
						break;

					case(StreamType.Subtitle):
						typeName = "Subtitle Stream ";
						break;

					case(StreamType.HiddenSubtitle):
						typeName = "Subtitle Stream (Hidden) ";
						break;

					case(StreamType.DirectVobSub):
						typeName = "Subtitle Stream (DirectVobSub) ";
						break;
				}

				stream.Name = typeName + count;
			}
		}

		public int GetStreamCount(StreamType type)
		{
			int count = 0;

			foreach(StreamInfo s in streams)
			{
				if(s.Type == type)
				{
					count++;
				}
			}

			return count;
		}

		public StreamInfo GetActiveStream(StreamType type)
		{
			foreach(StreamInfo s in streams)
			{
				if(s.Type == type && s.Active)
				{
					return s;
				}
			}

			return null;
		}

		public void SetActiveFilter(StreamType type, int id)
		{			
			foreach(StreamInfo s in streams)
			{
				if(s.Type == type)
				{
					// Only the stream with the matching id stays active; if no stream of the type
					// has that id, all of them end up inactive.
					s.Active = (s.Id == id);					
				}
			}
		}

		public void SetActiveStream(StreamInfo active)
		{
			foreach(StreamInfo s in streams)
			{
				if (s.Type == active.Type)
				{
					s.Active = false;
				}
			}
			// Set even when active is not in the list.
			active.Active = true;
		}

		public ArrayList GetStreams(StreamType type)
		{
			ArrayList matching = new ArrayList();
			foreach(StreamInfo s in streams)
			{
				if(s.Type == type)
				{
					matching.Add(s);					
				}				
			}
			// A new list is returned, so adding or removing entries in it leaves the stored
			// streams untouched.
			return matching;
		}

		public bool IsAMStreamSelect
		{
			get{ return isAMStreamSelect;}
			set{ isAMStreamSelect = value;}
		}

		public string Filter
		{
			get{ return filter;}
			set{ filter = value;}
		}
	}
}
