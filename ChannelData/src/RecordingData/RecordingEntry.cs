using System;

namespace RecordingData
{
	internal class RecordingEntry
	{
		public readonly string RecordType = Codec.DecodeBase64("UgA=");

		public string Id = string.Empty;

		public string Title = string.Empty;

		public string Notes = string.Empty;

		public string Tag = string.Empty;

		public string ChannelNumber = string.Empty;

		public string StartTimeText = string.Empty;

		public string EndTimeText = string.Empty;

		public string Status = string.Empty;

		public string DurationText = string.Empty;

		public string PriorityText = string.Empty;

		public DateTime StartTime;

		public DateTime EndTime;

		public int Duration = 0;

		public int Priority = 1;

		public static string TimeFormat;

		public string Serialize()
		{
			return RecordType + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + Id + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + ChannelNumber + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + Title + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + StartTime.ToString(TimeFormat) + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + EndTime.ToString(TimeFormat) + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + Status + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + Duration.ToString() + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + Priority.ToString() + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + Notes + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + Tag;
		}

		public void Deserialize(string data)
		{
			string[] array = data.Split(GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter.ToCharArray());
			Id = array[0];
			ChannelNumber = array[1];
			Title = array[2];
			StartTimeText = array[3];
			EndTimeText = array[4];
			Status = array[5];
			DurationText = array[6];
			PriorityText = array[7];
			Notes = array[8];
			Tag = array[9];
			StartTime = Convert.ToDateTime(StartTimeText);
			EndTime = Convert.ToDateTime(EndTimeText);
			Duration = Convert.ToInt32(DurationText);
			Priority = Convert.ToInt32(PriorityText);
		}

		static RecordingEntry()
		{
			TimeFormat = Codec.DecodeBase64("eQB5AHkAeQAtAE0ATQAtAGQAZABUAEgASAA6AG0AbQA6AHMAcwA=");
		}
	}
}
