using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GALSAREN_MediaSink;
using Xunit;

namespace GALSAREN.Tests
{
    /// <summary>
    /// The sink through the user32 stand-in: each window is a file in a folder of the test's own,
    /// a message is a UTF-16LE line of it.
    /// </summary>
    public class MediaSinkTests : IDisposable
    {
        const string Server = "GALSAREN Server", MessageForm = "_GALSAREN_MessageForm";
        /// <summary>
        /// Field separator char 4, the same as Cmd.Chr(4).
        /// </summary>
        static readonly string Sep = "\u0004";
        /// <summary>
        /// Each test instance gets its own folder, so tests do not share windows.
        /// </summary>
        readonly string windows = Path.Combine(Path.GetTempPath(), "galsaren_windows_" + Guid.NewGuid().ToString("N"));

        public MediaSinkTests()
        {
            Directory.CreateDirectory(windows);
            Environment.SetEnvironmentVariable("USER32_WINDOWS_DIR", windows);
        }

        public void Dispose()
        {
            Thread.Sleep(300); // let pending sends end before the folder goes
            Directory.Delete(windows, true);
        }

        void OpenWindows(params string[] titles)
        {
            // An empty file is an open window. A missing file means that window is not there.
            foreach (string title in titles) File.WriteAllText(Path.Combine(windows, title), String.Empty);
        }

        string[] Lines(string title)
        {
            // Lines are UTF-16LE and split on '\n', with empty ones dropped.
            return Encoding.Unicode.GetString(File.ReadAllBytes(Path.Combine(windows, title))).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        void WaitForLines(string title, params string[] lines)
        {
            // Passes once every expected line is present, in any order and among other lines.
            ServiceRun.Assert(() => lines.All(Lines(title).Contains), title + ": " + String.Join(", ", lines), 5);
        }

        /// <summary>
        /// Takes tag and value pairs, and each tag name gets the prefix "MSPROPTAG_". For example
        /// "DVD", "True", "MediaName", "Film" makes two tags. An odd last item is ignored.
        /// </summary>
        static void Change(IMediaStatusSession session, params string[] tagsAndValues)
        {
            MEDIASTATUSPROPERTYTAG[] tags = new MEDIASTATUSPROPERTYTAG[tagsAndValues.Length / 2];
            object[] values = new object[tags.Length];
            for (int i = 0; i < tags.Length; i++)
            {
                tags[i] = (MEDIASTATUSPROPERTYTAG)Enum.Parse(typeof(MEDIASTATUSPROPERTYTAG), "MSPROPTAG_" + tagsAndValues[2 * i]);
                values[i] = tagsAndValues[2 * i + 1];
            }
            session.MediaStatusChange(tags, values);
        }

        [Fact]
        public void NewSession_IsAnnouncedToServer()
        {
            Assert.NotEqual(typeof(MediaStatusSink).GUID, typeof(Session).GUID); // the host creates the sink by its own CLSID
            OpenWindows(Server, MessageForm);
            new MediaStatusSink().CreateSession();
            // The announcement carries "m-1", then the sink name and version.
            WaitForLines(Server, "m-1" + Sep + "GALSAREN_MEDIASINK" + Sep + "v1.3");
            // Gives a stray send time to land before checking that the message form got nothing.
            Thread.Sleep(200);
            Assert.Empty(Lines(MessageForm));
        }

        [Fact]
        public void Forwarding_FollowsTheLatch()
        {
            OpenWindows(Server, MessageForm);
            IMediaStatusSession session = new MediaStatusSink().CreateSession();
            // TrackName is sent along with the others but must not reach the server. The other
            // four pairs must reach both windows.
            Change(session, "StreamingContentAudio", "True", "TrackName", "Song", "CurrentPicture", "p.jpg", "DVD", "True", "MediaName", "Film");
            string[] expected = { "m0" + Sep + "StreamingContentAudio" + Sep + "True", "m0" + Sep + "CurrentPicture" + Sep + "p.jpg", "m0" + Sep + "DVD" + Sep + "True", "m0" + Sep + "MediaName" + Sep + "Film" };
            WaitForLines(Server, expected);
            WaitForLines(MessageForm, expected);
            Thread.Sleep(200);
            Assert.DoesNotContain(Lines(Server), line => line.Contains("TrackName"));
        }

        [Fact]
        public void RepeatedEntry_SkipsOnlyItself()
        {
            OpenWindows(Server); // the message form is not there: its sends get nothing
            IMediaStatusSession session = new MediaStatusSink().CreateSession();
            Change(session, "DVD", "True", "MediaName", "A");
            // MediaName "A" repeats with the same value and is sent once only. TrackTime in the
            // same call is still sent.
            Change(session, "MediaName", "A", "TrackTime", "5");
            WaitForLines(Server, "m0" + Sep + "TrackTime" + Sep + "5");
            Assert.Single(Lines(Server), line => line.Contains("MediaName"));
        }

        [Fact]
        public void Close_NotifiesServerOnly()
        {
            OpenWindows(Server, MessageForm);
            IMediaStatusSession session = new MediaStatusSink().CreateSession();
            session.Close();
            // The close line ends with a separator and an empty value.
            WaitForLines(Server, "m0" + Sep + "SESSION_CLOSED" + Sep);
            Thread.Sleep(200);
            Assert.Empty(Lines(MessageForm));
        }
    }
}
