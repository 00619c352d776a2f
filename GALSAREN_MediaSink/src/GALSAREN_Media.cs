using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using GALSAREN_MediaSink;

namespace GALSAREN_MediaSink
{
    /// <summary>
    /// COM sink interface. The media centre calls Initialize and then CreateSession for each user
    /// session.
    /// </summary>
    [ComImport, Guid("075FC453-F236-41DA-B90D-9FBB8BBDC101")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaStatusSink
    {
        [DispId(1)]
        void Initialize();
        [DispId(2)]
        IMediaStatusSession CreateSession();
    }
    /// <summary>
    /// Media Status sink.
    /// </summary>
    [Guid("B9D37E84-6F9F-4c4e-B98C-31720B10C849"), ComVisible(true)]
    public class MediaStatusSink : IMediaStatusSink, IDisposable
    {
        internal static void WriteToLog(EventLogEntryType type, string msg, params object[] args)
        {
        }
        /// <summary>
        /// Sends the MC Command.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="window">The window.</param>
        internal static void sendMsg(string data, string window)
        {
            // The target window and the text are packed into one value, so a single object can be
            // passed to the thread start.
            SendMessage sendMessage = new SendMessage();
            sendMessage.Window = window;
            sendMessage.Message = data;

            // A new thread is started for each message, so the caller never blocks on the
            // synchronous SendMessage to a slow or hung receiver. The price is that the order of
            // delivery is not guaranteed.
            ParameterizedThreadStart start = new ParameterizedThreadStart(sendMsgThread);
            Thread sendThread = new Thread(start);
            // A background thread does not keep the process alive, so a send still pending at
            // shutdown may be dropped.
            sendThread.IsBackground = true;
            sendThread.Priority = ThreadPriority.Highest;
            sendThread.Start(sendMessage);
        }
        private struct SendMessage
        {
            public string Window;
            public string Message;
        }
        /// <summary>
        /// Logger Thread for sending a incoming state.
        /// Increase Performance because send is delegated.
        /// </summary>
        /// <param name="sendMessage">The send message.</param>
        private static void sendMsgThread(object sendMessage)
        {
            SendMessage sendMsg = (SendMessage)sendMessage;
            // The window is looked up by title alone, at send time. If no window with that title
            // exists, the message is silently discarded.
            IntPtr wnd = MessageHelper.GetWindowIntPtr(null, sendMsg.Window);
            if (wnd != IntPtr.Zero)
            {
                MessageHelper.SendWindowsStringMessage(wnd, sendMsg.Message);
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            MediaStatusSink.WriteToLog(EventLogEntryType.Information, "[MsasSink] Initialize");
        }

        private int _nextID = 0;

        /// <summary>
        /// Creates a new Session
        /// </summary>
        /// <returns>Session that MC uses</returns>
        public IMediaStatusSession CreateSession()
        {
            MediaStatusSink.WriteToLog(EventLogEntryType.Information, "[MsasSink] CreateSession({0})",_nextID);
            // Ids start at 0 and grow by one for each instance of the sink. Only the dictionary
            // write is locked, so concurrent calls to CreateSession on one instance could hand out
            // the same id.
            Session session = new Session(_nextID);

            // The table is static and shared by all sink instances, so access to it is locked on
            // the dictionary itself.
            lock (sSessionsByID)
            {
                sSessionsByID[_nextID] = session;
            }
            _nextID++;
            return session;
        }

        /// <summary>
        /// Removes a session when MC is to exit. 
        /// This might not be needed.
        /// </summary>
        /// <param name="id">Sessin to remve</param>
        public static void RemoveSession(int id)
        {
            // Removing an id that is absent does nothing.
            lock (sSessionsByID)
            {
                sSessionsByID.Remove(id);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool _disposed = false;
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            _disposed = true;
        }

        #endregion
        /// <summary>
        /// The key is long while session ids are int, so ids are widened when stored and when
        /// removed.
        /// </summary>
        static Dictionary<long, Session> sSessionsByID = new Dictionary<long, Session>();
        static MessageHelper msg = new MessageHelper();
    }

    /// <summary>
    /// Each Media Center user gets this Session. This handles all communication from and to the users MC
    /// </summary>
    [Guid("55AD90F9-095F-4532-84D6-7BD4C1E423A5"), ComVisible(true)]
    [Serializable]
    public class Session : IMediaStatusSession
    {
        bool sendStatus = false;

        public Session(int id)
        {
            _id = id;
            // Fields are separated by the character with code 4 in code page 1252. A message reads
            // "m" + session id + separator + name + separator + value, for example "m0" + sep +
            // "DVD" + sep + value.
            cmdFieldDelemiter = Chr(4);
            // Announces the component with session id -1 on construction, before any status
            // message from this session.
            MediaStatusSink.sendMsg(cmdMC_MSAS + "-1" + cmdFieldDelemiter + "GALSAREN_MEDIASINK" + cmdFieldDelemiter + "v1.3", "GALSAREN Server");
        }

        string _lastTag = String.Empty, _lastProperty = String.Empty;

        #region IMediaStatusSession Members
        public void MediaStatusChange(MEDIASTATUSPROPERTYTAG[] tags, object[] properties)
        {
            for (int i = 0; i < tags.Length; i++)
            {
                MEDIASTATUSPROPERTYTAG tag = tags[i];
                // Assumes properties has at least as many entries as tags; a shorter array throws
                // IndexOutOfRangeException. A null property throws at the ToString calls below.
                object property = properties[i];

                // Compares only against the previous pair seen by this session. An identical
                // repeat skips this entry only; the rest of the batch is still handled.
                if (tag.ToString() == _lastTag && property.ToString() == _lastProperty)
                    continue;

                // Saves the pair before filtering, so later duplicates are suppressed even when
                // this pair is not forwarded.
                _lastTag = tag.ToString();
                _lastProperty = property.ToString();

                // Removes the enum prefix, so MSPROPTAG_DVD becomes "DVD", and the case labels and
                // the outgoing field name use the short form.
                string strProperty = tag.ToString().Replace("MSPROPTAG_", String.Empty);

                // sendStatus is a latch kept across calls. Video, TV tuner or DVD turns forwarding
                // on for every following tag. Streaming audio turns it off, and from then only
                // audio and picture tags are forwarded until one of those three shows up again.
                switch (strProperty) 
                {
                case "StreamingContentAudio":
                    sendStatus = false;
                    break;

                case "StreamingContentVideo":
                case "TVTuner":
                case "DVD":
                    sendStatus = true;
                    break;
                };

                // Streaming audio and the current picture are always forwarded, even while
                // sendStatus is false.
                if (sendStatus || strProperty == "StreamingContentAudio" || strProperty == "CurrentPicture")
                {
                    // The same text goes to two windows by title. Each send runs on its own
                    // thread, so the two arrivals are not ordered relative to each other or to
                    // earlier messages.
                    MediaStatusSink.sendMsg(cmdMC_MSAS + _id + cmdFieldDelemiter + strProperty + cmdFieldDelemiter + property.ToString(), "GALSAREN Server");
                    MediaStatusSink.sendMsg(cmdMC_MSAS + _id + cmdFieldDelemiter + strProperty + cmdFieldDelemiter + property.ToString(), "_GALSAREN_MessageForm");
                }
            }
        }

        internal string Chr(int p_intByte)
        {
            // Accepts 0 to 255 inclusive, although the message text says from 1. Anything outside
            // that range throws.
            if (!(0 <= p_intByte && 255 >= p_intByte))
            {
                throw new ArgumentOutOfRangeException("p_intByte", p_intByte, "Must be between 1 and 255.");
            }
            byte[] bytes = { Convert.ToByte(p_intByte) };
            // Code page 1252 maps each byte to exactly one character, so the result is always one
            // character long.
            return (Encoding.GetEncoding(1252).GetString(bytes));
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Removes this session from the shared table before sending the closing notice.
            MediaStatusSink.RemoveSession(_id);
            // The closing message ends with a separator and an empty value, and it goes only to
            // the "GALSAREN Server" window.
            MediaStatusSink.sendMsg(cmdMC_MSAS + _id + cmdFieldDelemiter + "SESSION_CLOSED" + cmdFieldDelemiter, "GALSAREN Server");
        }
        #endregion

        #region Logging
        private void writeLog(string text)
        {
            logErrors++;
            logList.Add(text);
        }
        private void startLog()
        {
            if (logThread == null)
            {
                logPath = "C:\\Users\\Public\\Documents\\galsaren_sink_debug.txt";

                logThread = new Thread(writeLog_Thread);
                logThread.IsBackground = true;
                logThread.Priority = ThreadPriority.Normal;
                logThread.Start();
            }
        }
        /// <summary>
        /// Runs forever, checking every 100 ms. Each check writes at most one entry, opening and
        /// closing the file for it, and the timestamp records when the line was written, not when
        /// it was queued.
        /// </summary>
        private void writeLog_Thread()
        {
            while (true)
            {
                // logList is a plain List shared with writeLog without a lock.
                if (logList.Count > 0)
                {
                    string strTime = DateTime.Now.ToString();
                    using (StreamWriter sw = new StreamWriter(logPath, true))
                    {
                        sw.WriteLine(strTime + ": " + logList[0]);
                        sw.Flush();
                        sw.Close();
                    }
                    logList.RemoveAt(0);
                }
                Thread.Sleep(100);
            }
        }
        #endregion
        protected int _id;
        private string cmdMC_MSAS = "m";
        private string cmdFieldDelemiter;
        private string logPath = string.Empty;
        private List<string> logList = new List<string>();
        private int logErrors = 0;
        private System.Threading.Thread logThread;
    }

    public enum GlobalSessionState
    {
        #pragma warning disable 1591
        Home,
        #pragma warning restore 1591
        #pragma warning disable 1591
        TV,
        #pragma warning restore 1591
        #pragma warning disable 1591
        Music,
        #pragma warning restore 1591
        #pragma warning disable 1591
        Videos,
        #pragma warning restore 1591
        #pragma warning disable 1591
        Photos,
        #pragma warning restore 1591
        #pragma warning disable 1591
        Radio,
        #pragma warning restore 1591
        #pragma warning disable 1591
        RecordedShows,
        #pragma warning restore 1591
        #pragma warning disable 1591
        DVD,
        #pragma warning restore 1591
        #pragma warning disable 1591
        Guide,
        #pragma warning restore 1591
        #pragma warning disable 1591
        Unknown,
        #pragma warning restore 1591
        #pragma warning disable 1591
        Unassigned
    };
    public enum SessionState
    {
#pragma warning disable 1591
        CD,
#pragma warning restore 1591
#pragma warning disable 1591
        DVD,
#pragma warning restore 1591
#pragma warning disable 1591
        TVTuner,
#pragma warning restore 1591
#pragma warning disable 1591
        PVR,
#pragma warning restore 1591
#pragma warning disable 1591
        Radio,
#pragma warning restore 1591
#pragma warning disable 1591
        Visualization,
#pragma warning restore 1591
#pragma warning disable 1591
        Photos,
#pragma warning restore 1591
#pragma warning disable 1591
        StreamingContentAudio,
#pragma warning restore 1591
#pragma warning disable 1591
        StreamingContentVideo,
#pragma warning restore 1591
#pragma warning disable 1591
        PhoneCall,
#pragma warning restore 1591
#pragma warning disable 1591
        Unknown,
#pragma warning restore 1591
#pragma warning disable 1591
        None,
#pragma warning restore 1591
#pragma warning disable 1591
        Recording
#pragma warning restore 1591
    };
    public enum Transport
    {
#pragma warning disable 1591
        Stop,
#pragma warning restore 1591
#pragma warning disable 1591
        Play,
#pragma warning restore 1591
#pragma warning disable 1591
        Pause,
#pragma warning restore 1591
#pragma warning disable 1591
        Rewind1,
#pragma warning restore 1591
#pragma warning disable 1591
        Rewind2,
#pragma warning restore 1591
#pragma warning disable 1591
        Rewind3,
#pragma warning restore 1591
#pragma warning disable 1591
        FastForward1,
#pragma warning restore 1591
#pragma warning disable 1591
        FastForward2,
#pragma warning restore 1591
#pragma warning disable 1591
        FastForward3,
#pragma warning restore 1591
#pragma warning disable 1591
        SlowMotion1,
#pragma warning restore 1591
#pragma warning disable 1591
        SlowMotion2,
#pragma warning restore 1591
#pragma warning disable 1591
        SlowMotion3,
#pragma warning restore 1591
#pragma warning disable 1591
        Prev,
#pragma warning restore 1591
#pragma warning disable 1591
        PrevFrame,
#pragma warning restore 1591
#pragma warning disable 1591
        Next,
#pragma warning restore 1591
#pragma warning disable 1591
        NextFrame,
#pragma warning restore 1591
#pragma warning disable 1591
        Unknown,
#pragma warning restore 1591
    };
    /// <summary>
    /// Numeric values are part of the COM contract and are not in declaration order, so each value
    /// must stay as written. Only names are used here, through ToString.
    /// </summary>
    public enum MEDIASTATUSPROPERTYTAG
    {
#pragma warning disable 1591
        MSPROPTAG_MediaTypes = 8192,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_CD = 8194,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_DVD = 8193,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_PVR = 8195,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_StreamingContentAudio = 8196,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_StreamingContentVideo = 8197,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_TVTuner = 8198,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_MediaTime = 8199,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_TrackNumber = 8200,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_TotalTracks = 8201,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_TrackDuration = 8202,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_TrackTime = 8203,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_TitleNumber = 8204,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Volume = 8205,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_Home = 8206,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_TV = 8207,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_RecordedShows = 8213,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_Videos = 8212,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_Photos = 8211,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_Music = 8210,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_Unknown = 8214,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_DVD = 8208,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_Guide = 8209,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_ArtistName = 8216,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_MediaName = 8215,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_TrackName = 8217,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Photos = 8218,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_CurrentPicture = 8219,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_TransitionTime = 8220,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_GuideLoaded = 8221,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_SlowMotion1 = 8222,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_SlowMotion2 = 8223,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_SlowMotion3 = 8224,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_NextFrame = 8225,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_PrevFrame = 8226,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Radio = 8227,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_RadioFrequency = 8228,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FS_Radio = 8229,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Visualization = 8230,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_CallingPartyNumber = 8232,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_CallingPartyName = 8233,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_ParentalAdvisoryRating = 8234,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_PhoneCall = 8231,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_RequestForTuner = 8235,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Mute = 4096,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Shuffle = 4100,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_RepeatSet = 4101,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Play = 4097,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Pause = 4098,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Stop = 4099,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Recording = 4102,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Rewind1 = 4103,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Rewind2 = 4104,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Rewind3 = 4105,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FF1 = 4106,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FF2 = 4107,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_FF3 = 4108,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Next = 4109,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Prev = 4110,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Ejecting = 4112,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Error = 4111,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Application = 61441,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_MSASPrivateTags = 61440,
#pragma warning restore 1591
#pragma warning disable 1591
        MSPROPTAG_Unknown = 0,
#pragma warning restore 1591
    };
    /// <summary>
    /// COM session interface. The DispIds fix the late-bound dispatch order, so existing ids must
    /// not be renumbered.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("A70D81F2-C9D2-4053-AF0E-CDEA39BDD1AD")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaStatusSession
    {
        [DispId(1)]
        void MediaStatusChange(MEDIASTATUSPROPERTYTAG[] Tags, object[] Properties);
        [DispId(2)]
        void Close();
    }
    public class MessageHelper
    {
        #region Windows messages and struct definitions.
        public const int WM_CLOSE = 0x0010;
        public const int WM_USER = 0x400;
        /// <summary>
        /// WM_COPYDATA carries a COPYDATASTRUCT across processes. The system copies the data for
        /// the receiver.
        /// </summary>
        public const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// Copy Struct for WM_COPYDATA
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
        #endregion
        /// <summary>
        /// WndProcDelegate Delegate
        /// </summary>
        /// <param name="handle">IntPtr</param>
        /// <param name="message">UInt32</param>
        /// <param name="wParam">IntPtr</param>
        /// <param name="lParam">IntPtr</param>
        public delegate IntPtr WndProcDelegate(IntPtr handle, uint message, IntPtr wParam, IntPtr lParam);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "RegisterWindowMessage")]
        private static extern int RegisterWindowMessage(string lpString);

        /// <summary>
        /// Returns the IntPtr for provided window name and class
        /// </summary>
        /// <param name="lpClassName">Class name</param>
        /// <param name="lpWindowName">Window name</param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Sends a windows (WM_) message, assume hWnd is window handle
        /// </summary>
        /// <param name="hWnd">Windows Handle to send message to</param>
        /// <param name="Msg">Messages is the windows (WM_) message to send.</param>
        /// <param name="wParam">First message parameter</param>
        /// <param name="lParam">First message parameter</param>
        /// <returns>Returns a result</returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Sends a windows (WM_) message, assume hWnd is window handle
        /// </summary>
        /// <param name="hWnd">Windows Handle to send message to</param>
        /// <param name="Msg">Messages is the windows (WM_) message to send.</param>
        /// <param name="wParam">First message parameter</param>
        /// <param name="lParam">First message parameter</param>
        /// <returns>Returns a result</returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Sends a windows (WM_) message
        /// </summary>
        /// <param name="hWnd">Windows Handle to send message to</param>
        /// <param name="Msg">The message ID (WM_)</param>
        /// <param name="wParam">First message parameter</param>
        /// <param name="lParam">Second message parameter</param>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Places (posts) a message in the message queue associated with the thread 
        /// that created the specified window and returns without waiting for the thread 
        /// to process the message.
        /// </summary>
        /// <param name="hWnd">Windows Handle to send message to</param>
        /// <param name="Msg">The message ID (WM_)</param>
        /// <param name="wParam">First message parameter</param>
        /// <param name="lParam">First message parameter</param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Sends a windows (WM_) message
        /// </summary>
        /// <param name="hWnd">Windows Handle to send message to</param>
        /// <param name="Msg">Messages is the windows (WM_) message to send.</param>
        /// <param name="wParam">First message parameter</param>
        /// <param name="lParam">First message parameter</param>
        /// <returns>Returns a result</returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Sends a windows (WM_) message,assume hWnd is window.
        /// </summary>
        /// <param name="hWnd">Windows Handle to send message to</param>
        /// <param name="Msg">Messages is the windows (WM_) message to send.</param>
        /// <param name="wParam">First message parameter</param>
        /// <param name="lParam">First message parameter</param>
        /// <returns>Returns a result</returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Places (posts) a message in the message queue associated with the thread that created the specified window and returns without waiting for the thread to process the message.
        /// </summary>
        /// <param name="hWnd">Windows Handle to send message to</param>
        /// <param name="Msg">The message ID (WM_)</param>
        /// <param name="wParam">First message parameter</param>
        /// <param name="lParam">First message parameter</param>
        /// <returns>Result of call</returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(int hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Bring app to front
        /// </summary>
        /// <param name="hWnd">Windows Handle of app</param>
        /// <returns>Returns true is success, false if fail</returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(int hWnd);

        /// <summary>
        /// Pass message information to next WndProc
        /// </summary>
        /// <param name="lpPrevWndFunc">IntPtr for next WndProcess.</param>
        /// <param name="hWnd">Window Handle: IntPtr</param>
        /// <param name="Msg">The message ID (WM_)</param>
        /// <param name="wParam">First message parameter: IntPtr</param>
        /// <param name="lParam">Second message parameter: IntPtr</param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "CallWindowProc")]
        public static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The WindowLongs enums are a list of structure offsets available for "Set" API calls
        /// </summary>
        public enum WindowLongs
        {
            /// <summary>
            /// "Sets a new extended window style."
            /// </summary>
            EXSTYLE = unchecked(-20),
            /// <summary>
            /// "Sets the window styles."
            /// </summary>
            STYLE = unchecked(-16),
            /// <summary>
            /// "Sets the window procedure."
            /// </summary>
            WNDPROC = unchecked(-4),
            /// <summary>
            /// "Sets a new application instance handle."
            /// </summary>
            HINSTANCE = unchecked(-6),
            /// <summary>
            /// "Sets a new parent window."
            /// </summary>
            HWNDPARENT = unchecked(-8),
            /// <summary>
            /// "Sets a new identifier of the window."
            /// </summary>
            ID = unchecked(-12),
            /// <summary>
            /// "Sets the user data associated with the window."
            /// </summary>
            USERDATA = unchecked(-21),
            /// <summary>
            /// "Sets the new address of the dialog box procedure."
            /// </summary>
            DLGPROC = 4,
            /// <summary>
            /// "Sets the return value of a message processed in the dialog box procedure."
            /// </summary>
            MSGRESULT = 0,
            /// <summary>
            /// "Sets extra information reserved for application use."
            /// </summary>
            USER = 8,
        }

        /// <summary>
        /// Remote API call to replace the addressof the next WndProc in the sequence
        /// Works on 32-bit systems
        /// </summary>
        /// <param name="hWnd">Window handle</param>
        /// <param name="nIndex">Address to change, from "WindowLongs" list</param>
        /// <param name="dwNewLong">New address or value</param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern IntPtr SetWindowLong32(IntPtr hWnd, WindowLongs nIndex, IntPtr dwNewLong);

        /// <summary>
        /// Remote API call to replace the addressof the next WndProc in the sequence
        /// Works on 64-bit systems
        /// </summary>
        /// <param name="hWnd">Window handle</param>
        /// <param name="nIndex">Address to change, from "WindowLongs" list</param>
        /// <param name="dwNewLong">New address or value</param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        public static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, WindowLongs nIndex, IntPtr dwNewLong);

        /// <summary>
        /// Remote API call to read the addressof the next WndProc in the sequence
        /// Works on 32-bit systems
        /// </summary>
        /// <param name="hWnd">Window handle</param>
        /// <param name="nIndex">Address to change, from "WindowLongs" list</param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern IntPtr GetWindowLongPtr32(IntPtr hWnd, WindowLongs nIndex);

        /// <summary>
        /// Remote API call to read the addressof the next WndProc in the sequence
        /// Works on 64-bit systems
        /// </summary>
        /// <param name="hWnd">Window handle</param>
        /// <param name="nIndex">Address to change, from "WindowLongs" list</param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        public static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, WindowLongs nIndex);


        /// <summary>
        /// Manage differences between 32 and 64-bit OS
        /// </summary>
        public static IntPtr SetWindowLongPtr(IntPtr hWnd, WindowLongs nIndex, IntPtr dwNewLong)
        {
            // IntPtr.Size is 8 only in a 64-bit process, where SetWindowLongPtr is exported. A
            // 32-bit user32 exports only SetWindowLong.
            if (IntPtr.Size == 8)
                return SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            else
                return SetWindowLong32(hWnd, nIndex, dwNewLong);
        }
        public static IntPtr GetWindowLongPtr(IntPtr hWnd, WindowLongs nIndex)
        {
            // Chooses the export the same way as SetWindowLongPtr above.
            if (IntPtr.Size == 8)
                return GetWindowLongPtr64(hWnd, nIndex);
            else
                return GetWindowLongPtr32(hWnd, nIndex);
        }

        /// <summary>
        /// Bring app to front
        /// </summary>
        /// <param name="hWnd">Windows handle of app</param>
        /// <returns>Success or not</returns>
        public static bool BringAppToFront(int hWnd)
        {
            return SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// Convenience overload that allows a more direct method of sending string messages.
        /// </summary>
        /// <param name="hWnd">The window handle on which to send the message</param>
        /// <param name="msg">The string to be transmitted</param>
        /// <returns></returns>
        public static int SendWindowsStringMessage(IntPtr hWnd, string msg)
        {
            // The string is sent as UTF-16 without a terminating null, so the receiver must use
            // cbData for the length. Each character takes two bytes, so "m0" becomes 4 bytes.
            byte[] sarr = System.Text.Encoding.Unicode.GetBytes(msg);
            return SendMessage(hWnd, sarr, 0, sarr.Length);
        }

        /// <summary>
        /// Use to send strings as a WM_COPYDATA Windows message
        /// </summary>
        /// <param name="hWnd">The window handle on which to send the message</param>
        /// <param name="array">The byte array that contains the data to be transmitted</param>
        /// <param name="startIndex">The first index (inclusive) of the array to copy</param>
        /// <param name="length">The last index (exclusive) of the array to copy</param>
        /// <returns></returns>
        private static int SendMessage(IntPtr hWnd, byte[] array, int startIndex, int length)
        {
            // Allocates one block laid out as a COPYDATASTRUCT (three pointer-sized fields)
            // followed by the payload. For example, on a 64-bit process a 10-byte payload needs 8
            // * 3 + 10 = 34 bytes. cbData is written pointer-sized, which matches the int field
            // plus padding on 64-bit and an int on 32-bit.
            IntPtr rawData = Marshal.AllocHGlobal(IntPtr.Size * 3 + length);

            Marshal.WriteIntPtr(rawData, 0, IntPtr.Zero);               //dwData
            Marshal.WriteIntPtr(rawData, IntPtr.Size, (IntPtr)length);  //cbData
            // lpData points just past the three header fields, into the same block, so the
            // receiver reads the payload from the memory sent with the message.
            IntPtr ptrData = new IntPtr(rawData.ToInt64() + IntPtr.Size * 3); //lpData
            Marshal.WriteIntPtr(rawData, IntPtr.Size * 2, ptrData);
            // Copies length bytes starting at startIndex. Despite the parameter doc, length is a
            // count, not an end index; callers pass 0 and the full array length.
            Marshal.Copy(array, startIndex, ptrData, length);

            // SendMessage is synchronous and the receiver reads the block during the call, so the
            // block may only be freed after this returns. Freeing it earlier would hand the
            // receiver released memory.
            int result = SendMessage(hWnd, MessageHelper.WM_COPYDATA, IntPtr.Zero, rawData);

            Marshal.FreeHGlobal(rawData);

            return result;
        }

        /// <summary>
        /// Convenience wrapper for SendMessage that first qualifies the hWnd handle
        /// </summary>
        /// <param name="hWnd">Target window</param>
        /// <param name="Msg">Message type</param>
        /// <param name="wParam">First parameter</param>
        /// <param name="lParam">Second parameter</param>
        /// <returns>Response from message</returns>
        public static int SendWindowsMessage(IntPtr hWnd, int Msg, int wParam, int lParam)
        {
            int result = 0;

            // A zero handle skips the call and returns 0, so a result of 0 cannot tell "not sent"
            // from a receiver that returned 0.
            if (hWnd != IntPtr.Zero)
            {
                result = SendMessage(hWnd, Msg, wParam, lParam);
            }

            return result;
        }

        /// <summary>
        /// Convenience wrapper for finding a named window
        /// </summary>
        /// <param name="className">Obsolete, use "null"</param>
        /// <param name="windowName">Name of the window to search</param>
        /// <returns>The IntPtr of the window found or IntPtr.Zero</returns>
        public static IntPtr GetWindowIntPtr(string className, string windowName)
        {
            // FindWindow with a null class matches on the title alone and returns IntPtr.Zero when
            // nothing matches.
            return FindWindow(className, windowName);
        }

    }
}
