using System;
using ChannelData;
using GALSAREN_Service_Remoting;
using RecordingData;
using SettingsData;
using Xunit;

namespace GALSAREN.Tests
{
    /// <summary>Each wire record reads back its own text; the reader gets it without the record type.</summary>
    public class RecordTests
    {
        /// <summary>
        /// Drops everything up to and including the first cmdFieldDelemiter. Without one, IndexOf
        /// gives -1 and the whole text is kept.
        /// </summary>
        static string WithoutRecordType(string data)
        {
            return data.Substring(data.IndexOf(Cmd.cmdFieldDelemiter) + 1);
        }

        [Fact]
        public void ChannelRecord_ReadsBackItsText()
        {
            // A duration of 45 minutes matches 20:15 to 21:00.
            ChannelRecord record = new ChannelRecord
            {
                ProgramId = "p1", ChannelNumber = "7", ChannelName = "Seven", Genre = "News", Status = "Ok",
                Title = "Title", Description = "About", Tag = "tag", Notes = "notes",
                IsRecording = true, IsRecurring = false, IsFavorite = true, IsCompleted = false, IsScheduled = true, IsHidden = false,
                StartTime = new DateTime(2026, 12, 14, 20, 15, 0), EndTime = new DateTime(2026, 12, 14, 21, 0, 0), Duration = TimeSpan.FromMinutes(45)
            };
            ChannelRecord read = new ChannelRecord();
            read.Deserialize(WithoutRecordType(record.Serialize()));

            // Expected and read values are listed in the same field order.
            Assert.Equal(new object[] { "p1", "7", "Seven", "News", "Ok", "Title", "About", "tag", "notes", true, false, true, false, true, false, record.StartTime, record.EndTime, record.Duration },
                new object[] { read.ProgramId, read.ChannelNumber, read.ChannelName, read.Genre, read.Status, read.Title, read.Description, read.Tag, read.Notes,
                    read.IsRecording, read.IsRecurring, read.IsFavorite, read.IsCompleted, read.IsScheduled, read.IsHidden, read.StartTime, read.EndTime, read.Duration });
        }

        [Fact]
        public void RecordingEntry_ReadsBackItsText()
        {
            RecordingEntry entry = new RecordingEntry
            {
                Id = "r1", ChannelNumber = "3", Title = "Film", Status = "Scheduled", Notes = "notes", Tag = "tag", Duration = 5400, Priority = 2,
                StartTime = new DateTime(2026, 12, 24, 18, 30, 0), EndTime = new DateTime(2026, 12, 24, 20, 0, 0)
            };
            RecordingEntry read = new RecordingEntry();
            read.Deserialize(WithoutRecordType(entry.Serialize()));

            // Duration 5400 is in seconds: 18:30 to 20:00 is 90 minutes.
            Assert.Equal(new object[] { "r1", "3", "Film", "Scheduled", "notes", "tag", 5400, 2, entry.StartTime, entry.EndTime },
                new object[] { read.Id, read.ChannelNumber, read.Title, read.Status, read.Notes, read.Tag, read.Duration, read.Priority, read.StartTime, read.EndTime });
        }

        [Fact]
        public void SettingsRecord_ReadsBackItsText()
        {
            SettingsRecord settings = new SettingsRecord
            {
                ServerName = "media", PortNumber = "8080", FolderPath = "/srv/media", OutputFormat = "mp4", LanguageCode = "en", Comment = "living room"
            };
            SettingsRecord read = new SettingsRecord();
            // Passed in unstripped, unlike the other two records.
            read.Deserialize(settings.Serialize());

            Assert.Equal(new[] { "media", "8080", "/srv/media", "mp4", "en", "living room" },
                new[] { read.ServerName, read.PortNumber, read.FolderPath, read.OutputFormat, read.LanguageCode, read.Comment });
        }
    }
}
