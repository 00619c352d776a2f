using GALSAREN_Service_Remoting;
using Microsoft.MediaCenter.Guide;
using System;

namespace ChannelData
{
	internal class ChannelRecord
	{
		public readonly string RecordType = Codec.DecodeBase64("TwA=");

		public string ProgramId = string.Empty;

		public string ChannelNumber = string.Empty;

		public string Title = string.Empty;

		public string Description = string.Empty;

		public string StartTimeText = string.Empty;

		public string EndTimeText = string.Empty;

		public string DurationText = string.Empty;

		public string ChannelName = string.Empty;

		public string Tag = string.Empty;

		public string Notes = string.Empty;

		public string Genre = string.Empty;

		public bool IsRecording = false;

		public bool IsRecurring = false;

		public string Status = string.Empty;

		public bool IsFavorite = false;

		public bool IsCompleted = false;

		public bool IsHidden = false;

		public bool IsScheduled = false;

		public Channel GuideChannel;

		public DateTime StartTime;

		public DateTime EndTime;

		public TimeSpan Duration;

		public static string TimeFormat;

		public string Serialize()
		{
			return RecordType + Cmd.cmdFieldDelemiter + ProgramId + Cmd.cmdFieldDelemiter + ChannelNumber + Cmd.cmdFieldDelemiter + StartTime.ToString(TimeFormat) + Cmd.cmdFieldDelemiter + EndTime.ToString(TimeFormat) + Cmd.cmdFieldDelemiter + Duration.TotalSeconds.ToString() + Cmd.cmdFieldDelemiter + ChannelName + Cmd.cmdFieldDelemiter + Genre + Cmd.cmdFieldDelemiter + IsRecording + Cmd.cmdFieldDelemiter + IsRecurring + Cmd.cmdFieldDelemiter + Status + Cmd.cmdFieldDelemiter + IsFavorite + Cmd.cmdFieldDelemiter + IsCompleted + Cmd.cmdFieldDelemiter + IsScheduled + Cmd.cmdFieldDelemiter + IsHidden + Cmd.cmdFieldDelemiter + Title + Cmd.cmdFieldDelemiter + Description + Cmd.cmdFieldDelemiter + Tag + Cmd.cmdFieldDelemiter + Notes;
		}

		public void Deserialize(string data)
		{
			string[] array = data.Split(Cmd.cmdFieldDelemiter.ToCharArray());
			ProgramId = array[0];
			ChannelNumber = array[1];
			StartTimeText = array[2];
			EndTimeText = array[3];
			DurationText = array[4];
			ChannelName = array[5];
			Genre = array[6];
			IsRecording = Convert.ToBoolean(array[7]);
			IsRecurring = Convert.ToBoolean(array[8]);
			Status = array[9];
			IsFavorite = Convert.ToBoolean(array[10]);
			IsCompleted = Convert.ToBoolean(array[11]);
			IsScheduled = Convert.ToBoolean(array[12]);
			IsHidden = Convert.ToBoolean(array[13]);
			Title = array[14];
			Description = array[15];
			Tag = array[16];
			Notes = array[17];
			StartTime = Convert.ToDateTime(StartTimeText);
			EndTime = Convert.ToDateTime(EndTimeText);
			Duration = new TimeSpan(0, 0, Convert.ToInt32(DurationText));
		}

		static ChannelRecord()
		{
			TimeFormat = Codec.DecodeBase64("eQB5AHkAeQAtAE0ATQAtAGQAZABUAEgASAA6AG0AbQA6AHMAcwA=");
		}
	}
}
