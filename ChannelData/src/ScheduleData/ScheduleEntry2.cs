using Microsoft.MediaCenter.Guide;

namespace ScheduleData
{
	internal class ScheduleEntry2
	{
		public int Index = 0;

		public Channel GuideChannel;

		public long ScheduledTicks;

		public string Name;

		public string Description;

		public int Priority = -1;

		public string Label = string.Empty;
	}
}
