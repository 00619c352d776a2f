using System;
using System.Threading;
using GALSAREN_MediaSink;

namespace MediaSinkHost
{
    /// <summary>
    /// Plays the media centre's status service: creates the sink, opens a session, passes one
    /// status change made of the Tag=Value arguments (tags without MSPROPTAG_), closes the session.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            MEDIASTATUSPROPERTYTAG[] tags = new MEDIASTATUSPROPERTYTAG[args.Length];
            object[] properties = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                string[] pair = args[i].Split(new char[] { '=' }, 2);
                tags[i] = (MEDIASTATUSPROPERTYTAG)Enum.Parse(typeof(MEDIASTATUSPROPERTYTAG), "MSPROPTAG_" + pair[0]);
                properties[i] = pair.Length > 1 ? pair[1] : String.Empty;
            }

            IMediaStatusSink sink = new MediaStatusSink();
            sink.Initialize();
            IMediaStatusSession session = sink.CreateSession();
            session.MediaStatusChange(tags, properties);
            session.Close();
            // each send runs on its own background thread: give them time before the process ends
            Thread.Sleep(1000);
        }
    }
}
