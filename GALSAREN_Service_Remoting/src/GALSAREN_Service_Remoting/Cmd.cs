using System;
using System.Linq;
using System.Text;

namespace GALSAREN_Service_Remoting
{
    /// <summary>
    /// Protocol constants shared by service and client. Static readonly fields initialize in
    /// textual order, so cmdChar must stay above every field that concatenates it. Otherwise those
    /// fields are built from null and lose their leading byte.
    /// </summary>
    public class Cmd
    {
        #region NEW CHARS
        /// <summary>
        /// Same byte as cmdFieldDelemiter below. Both must stay equal, since either may be used to
        /// split the same message.
        /// </summary>
        public static readonly string FieldDelemiter = Chr(4);
        /// <summary>
        /// These plain codes carry no cmdChar prefix. So "a" here and cmdServerStopped (byte 1 +
        /// "a") are different values. A letter may repeat across the two sets, but not within one
        /// set.
        /// </summary>
        public static readonly string UpdateAvailable = "a";
        public static readonly string AutoUpdate = "b";
        public static readonly string Settings = "c";
        public static readonly string Proxy = "d";
        public static readonly string HelloService = "e";
        public static readonly string ServerExit = "f";
        public static readonly string ConfigureFirewall = "g";
        public static readonly string ConfigureFirewallError = "h";
        public static readonly string ConfigureFirewallOk = "i";
        public static readonly string Commmand0 = "0";
        public static readonly string Commmand1 = "1";
        public static readonly string Commmand2 = "2";
        public static readonly string Commmand3 = "3";
        public static readonly string Commmand4 = "4";
        public static readonly string Commmand5 = "5";
        public static readonly string Commmand6 = "6";
        public static readonly string Commmand7 = "7";
        public static readonly string Commmand8 = "8";
        public static readonly string Commmand9 = "9";
        #endregion

        // This procedure takes a byte value and converts it to a one-character string (code page 1252).
        internal static string Chr(int p_intByte)
        {
            // Any value 0–255 fits in a single byte, so the result is always a one-character
            // string.
            if ((p_intByte < 0) | (p_intByte > 255))
            {
                throw new ArgumentOutOfRangeException("p_intByte", p_intByte, "Must be between 1 and 255.");
            }

            byte[] l_bytBuffer = { (byte)p_intByte };

            return Encoding.GetEncoding(1252).GetString(l_bytBuffer);
        }
        // Used to initialize the data part of the command.
        public static readonly string cmdChar = Chr(1);
        // Used to tell the client that initialization characters follow.
        public static readonly string cmdInit = Chr(2);
        // Used to tell the client that initialization characters are fnished.
        public static readonly string cmdEnd = Chr(3);
        // Field delemiter.
        public static readonly string cmdFieldDelemiter = Chr(4);
        //  Terminating  character.
        public static readonly string cmdRowDelemiter = Chr(5);
        // Column Terminating   character.
        public static readonly string cmdTerminator = Chr(6);
        // Server has been stopped.
        public static readonly string cmdServerStopped = cmdChar + "a";
        // Stop sending data (heat level sending).
        public static readonly string cmdStopSendingData = cmdChar + "b";
        // Command that the server can send to play current media
        public static readonly string cmdPlay = cmdChar + "c";
        // Command that the server can send to stop current playback
        public static readonly string cmdStop = cmdChar + "d";
        // Command that the server can send to pause current playback
        public static readonly string cmdPause = cmdChar + "e";
        // Command to play a media item defined by the sent parameters.
        public static readonly string cmdPlaySingle = cmdChar + "f";
        // Command to play a group of favourites or an album
        public static readonly string cmdPlayCollection = cmdChar + "g";
        // Command to location and remove a collection item
        public static readonly string cmdRemove = cmdChar + "h";
        // Command to save a created playlist
        public static readonly string cmdSavePlaylist = cmdChar + "i";
        // Command to lookup a movie rating of a title found on IMDB
        public static readonly string cmdSearch = cmdChar + "j";
        // Command to retire TV episode Names using season and episode
        public static readonly string cmdSearchTV = cmdChar + "k";
        // Command to get the TV episode details like episode description, actors etc.
        public static readonly string cmdGetTVDetails = cmdChar + "l";
        // Command to get the cover art
        public static readonly string cmdGetCover = cmdChar + "m";
        // Info to listener that he can begin the transfer of the data
        public static readonly string cmdReady4Transfer = cmdChar + "n";
        // Refresh the status called by the timer
        public static readonly string cmdStatus = cmdChar + "o";
        // Keep the client alive
        public static readonly string cmdKeepAlive = cmdChar + "p";
        // Get the current Playlist
        public static readonly string cmdGetPlaylist = cmdChar + "q";
        // Get  a cache for the current playlist from the server
        public static readonly string cmdRestoreCache = cmdChar + "r";
        // Set the volmue 
        public static readonly string cmdSetVolume = cmdChar + "s";
        // Get the current volume 
        public static readonly string cmdGetVolume = cmdChar + "t";
        // Set the sleep timer
        public static readonly string cmdSetSleepTimer = cmdChar + "u";
        // Play next x tracks
        public static readonly string cmdPlayNext = cmdChar + "v";
        // remove a playlist Item
        public static readonly string cmdRemovePlaylistItem = cmdChar + "w";
        // Add a playlist to the playlist file
        public static readonly string cmdAddPlaylist = cmdChar + "x";
        // Send this command to confirm that the data was received
        public static readonly string cmdReceiveOK = cmdChar + "y";
        // Get the playback status
        public static readonly string cmdPlaybackStatus = cmdChar + "z";
        // Change the current playback time to the passed parameters
        public static readonly string cmdSetTime = cmdChar + "A";
        // Set the rating of the current playing(!) media item
        public static readonly string cmdSetRating = cmdChar + "B";
        // Get a big cover pic
        public static readonly string cmdGetBigCover = cmdChar + "C";
        // flag to notify the playlist changed
        public static readonly string cmdPlaylistChanged = cmdChar + "D";
        // Media Item of the current playback
        public static readonly string indCurrentMedia = "%c%";
        /// <summary>
        /// indCurrentMedia above is a text marker, not a command. The cmdChar sequence resumes here
        /// with "E".
        /// </summary>
        public static readonly string cmdRepeat = cmdChar + "E";
        // Free text search for title, artist, album combined
        public static readonly string cmdSearchGlobal = cmdChar + "F";
        // Set the position in the page for the scroller application
        public static readonly string cmdPosition = cmdChar + "G";
        // Send the hello to the service immediatly after sucessfull login
        public static readonly string cmdHello = cmdChar + "H";
        // Check if the service is in the same context of the thread execution (e.g. if a stilimage is added)
        public static readonly string cmdIsProcessing = cmdChar + "I";
        // Move an previously added item position
        public static readonly string cmdMove = cmdChar + "J";
        // Stops the Slideshow
        public static readonly string cmdStopSlideshow = cmdChar + "K";
        // Pauses the Slideshow
        public static readonly string cmdPauseSlideshow = cmdChar + "L";
        // Starts playback of the Slideshow
        public static readonly string cmdPlaySlideshow = cmdChar + "M";
        // Set the playback to next photo in the slideshow
        public static readonly string cmdPlayNextSlideshow = cmdChar + "N";
        // Set the playback to previous photo in the slideshow
        public static readonly string cmdPlayPrevSlideshow = cmdChar + "O";
        // Ask if there is any player running, what is its bitflag
        public static readonly string cmdGetPlayer = cmdChar + "P";
        // Set a new rating for the current song (towards the end)
        public static readonly string cmdReorderRating = cmdChar + "Q";
        // Get the available Channels 
        public static readonly string cmdGetChannels = cmdChar + "R";
        // Switch the Channel
        public static readonly string cmdSwitchChannel = cmdChar + "S";
        // Play the TV
        public static readonly string cmdPlayTV = cmdChar + "T";
        // Re-Send  the Hello command
        public static readonly string cmdHelloAgain = cmdChar + "U";
        // Notify a Channel up or downchange
        public static readonly string cmdTVchannelUpdate = cmdChar + "V";
        // Add pictures/videos
        public static readonly string cmdAddMedia = cmdChar + "W";
        // Record the current playing program
        public static readonly string cmdRecord = cmdChar + "Y";
        // Shuffle command
        public static readonly string cmdShuffle = cmdChar + "Z";
        // cancel current record
        public static readonly string cmdCancelRecord = cmdChar + "0";
        // Gets the TV schedules
        public static readonly string cmdTVschedules = cmdChar + "1";
        // Mouse handling
        public static readonly string cmdMouse = cmdChar + "2";
        // Deletes media differently
        public static readonly string cmdDeleteMedia = cmdChar + "3";
        // channel up/down commands, done via single command to mce itself
        public static readonly string cmdMCKey = cmdChar + "4";
        // start random (shuffle) playback with media type and max items
        public static readonly string cmdRandomMusic = cmdChar + "5";
        // get online fm tuner stations
        public static readonly string cmdGetChannelsFM = cmdChar + "6";
        // get the movies
        public static readonly string cmdGetMovies = cmdChar + "7";
        // Command to get the movie details like episode description, actors etc.
        public static readonly string cmdGetMovieDetails = cmdChar + "8";
        /// <summary>
        /// Codes continue after the letters with digits and then punctuation; "X" is not used.
        /// Receivers compare the whole two-character string, so each suffix must be unique among
        /// the cmd fields.
        /// </summary>
        public static readonly string cmdPlayMC = cmdChar + "9";
        public static readonly string cmdDisconnect = cmdChar + "!";
        public static readonly string cmdInstallUpdate = cmdChar + "$";
        public static readonly string cmdGetTVDetailsPlayNow = cmdChar + "%";
        public static readonly string cmdClosePlayer = cmdChar + "&";
        public static readonly string cmdDisplaySwitch = cmdChar + "/";
        public static readonly string cmdGetStreamingRadio = cmdChar + "(";
        public static readonly string cmdPlayStreamingRadio = cmdChar + ")";
        public static readonly string cmdDeleteRecording = cmdChar + "=";
    }
}
