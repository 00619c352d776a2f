/*
 * Checks a remote endpoint for a different application version, downloads the update archive in
 * the background, unpacks it and runs the installer it contains. getUpdateString fetches a
 * semicolon-separated reply: element 0 is the published version and element 1 is the archive path
 * relative to the update host. DownloadUpdate stores the target directory and archive path in
 * fields that the completion handler reads later, so the handler works on whatever the most recent
 * DownloadUpdate call set. Results reach callers only through events, and every error text goes
 * out through UpdateLog. UpdateAvailable, UpdateVersion and DownloadUpdate each send their own
 * request to the server.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Diagnostics;
using Ionic.Zip;

namespace GALSAREN_Service
{
    internal class AutoUpdate
    {
        /// <summary>
        /// An empty value means no explicit proxy is set. SetProxyServer must be called before the
        /// other methods, because the value is applied both to the version request and to the
        /// download.
        /// </summary>
        private string proxyServer = string.Empty;
        public void SetProxyServer(string proxy)
        {
            proxyServer = proxy;
        }

        /// <summary>
        /// Any textual difference counts as an update, not only a higher version. For example, app
        /// "1.2" against server "1.1" still returns true. A failed request gives null and therefore
        /// false.
        /// </summary>
        public bool UpdateAvailable(string appVersion)
        {
            try
            {
                string[] updateString = getUpdateString();
                if (updateString != null)
                {
                    if (appVersion != updateString[0])
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                log("UpdateAvailable error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// There is no try here. getUpdateString already catches its own failures and returns null,
        /// which leads to the empty string.
        /// </summary>
        public string UpdateVersion()
        {
            string[] updateString = getUpdateString();
            if (updateString != null && updateString.Length > 0)
            {
                return updateString[0];
            }
            else return string.Empty;
        }

        /// <summary>
        /// Set by DownloadUpdate and read later by client_DownloadFileCompleted on completion,
        /// together with appData.
        /// </summary>
        private string zipFile = string.Empty;
        private string appData = string.Empty;
        /// <summary>
        /// Returns true as soon as the download has started, not when it finishes; the outcome
        /// arrives through UpdateDownloaded or UpdateDownloadError. A null or one-element reply
        /// makes the indexing below throw, and that is caught as false.
        /// </summary>
        public bool DownloadUpdate(string appDataDirectory)
        {
            try
            {
                appData = appDataDirectory;
                string[] updateString = getUpdateString();
                string downloadUrl = updateString[1];

                // Only the last path segment is kept. For example, a reply path "files/u.zip" is
                // saved as u.zip inside appData.
                zipFile = Path.Combine(appData, Path.GetFileName(downloadUrl));
                // Removes a leftover archive with the same name before the new download writes to
                // it.
                if (File.Exists(zipFile)) File.Delete(zipFile);

                WebClient client = new WebClient();
                if (proxyServer != string.Empty) client.Proxy = new WebProxy(proxyServer);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                client.DownloadFileAsync(new Uri("http://updates.example/" + downloadUrl), zipFile);

                return true;
            }
            catch (Exception ex)
            {
                log("error downloading update: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Raised by WebClient when the transfer ends. A transfer error and a cancellation both
        /// raise UpdateDownloadError without any log text.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                OnUpdateDownloadError(EventArgs.Empty);
            }
            else if (e.Cancelled)
            {
                OnUpdateDownloadError(EventArgs.Empty);
            }
            else
            {
                try
                {
                    string updateDir = Path.Combine(appData, "update");
                    string setupFile = string.Empty;
                    try
                    {
                        // Clears the previous extraction; a failure here is ignored, and the
                        // extraction below overwrites files anyway.
                        if (Directory.Exists(updateDir)) Directory.Delete(updateDir, true);
                    }
                    catch { }

                    using (ZipFile rZip = ZipFile.Read(zipFile))
                    {
                        foreach (ZipEntry z in rZip)
                        {
                            z.Extract(updateDir, ExtractExistingFileAction.OverwriteSilently);
                            // The match ignores case and any folder inside the archive. If no
                            // entry matches, setupFile stays empty, so UpdateDownloaded carries an
                            // empty path; InstallUpdate then finds no file and does nothing.
                            if (Path.GetFileName(z.FileName).ToLower() == "galsaren installer.exe") setupFile = Path.Combine(updateDir, z.FileName);
                        }
                    }

                    OnUpdateDownloaded(new DownloadEventArgs(setupFile));
                }
                catch (Exception ex2)
                {
                    log("error extracting download: " + ex2.ToString());
                    OnUpdateDownloadError(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// On success returns the reply split on ';'. For example, "2.0;files/u.zip" gives ["2.0",
        /// "files/u.zip"]. On any exception it logs the error and returns null.
        /// </summary>
        private string[] getUpdateString()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://updates.example/autoUpdate.php");
                request.Method = "GET";
                request.MediaType = "HTTP/1.1";
                request.ContentType = "text/xml";
                if (proxyServer != string.Empty) request.Proxy = new WebProxy(proxyServer);
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse())
                {
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                    string txt = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReader.Dispose();

                    return txt.Split(";".ToCharArray());
                }
            }
            catch (Exception ex)
            {
                log("getUpdateString error: " + ex.ToString());
                return null;
            }
        }

        public enum InstallMode
        {
            Full,
            Server
        }

        /// <summary>
        /// Blocks the calling thread until the installer process exits, and only then raises
        /// UpdateInstalled. A path that does not exist raises no event at all.
        /// </summary>
        public void InstallUpdate(string path, InstallMode mode)
        {
            try
            {
                if (File.Exists(path))
                {
                    Process process = new Process();
                    process.StartInfo.FileName = path;

                    switch (mode)
                    {
                        case InstallMode.Full:
                            process.StartInfo.Arguments = "/full";
                            break;
                        case InstallMode.Server:
                            process.StartInfo.Arguments = "/server";
                            break;
                    }

                    process.StartInfo.WorkingDirectory = Path.GetDirectoryName(path);
                    process.Start();
                    process.WaitForExit();
                    OnUpdateInstalled(EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                log("install error: " + ex.ToString());
                OnUpdateInstallError(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Text goes only to UpdateLog subscribers; with none attached it is dropped.
        /// </summary>
        private void log(string text)
        {
            OnUpdateLog(new LogEventArgs(text));
        }

        public class DownloadEventArgs : EventArgs
        {
            public DownloadEventArgs(string path)
            {
                Path = path;
            }

            public string Path { get; private set; }
        }

        public class LogEventArgs : EventArgs
        {
            public LogEventArgs(string text)
            {
                Text = text;
            }

            public string Text { get; private set; }
        }

        public delegate void OnUpdateDownloadedEventHandler(object sender, DownloadEventArgs e);
        public event OnUpdateDownloadedEventHandler UpdateDownloaded;
        /// <summary>
        /// Each On* raiser below checks for subscribers first, so raising an event with no handlers
        /// is a no-op.
        /// </summary>
        protected virtual void OnUpdateDownloaded(DownloadEventArgs e)
        {
            if (UpdateDownloaded != null) UpdateDownloaded(this, e);
        }

        public delegate void OnUpdateInstalledEventHandler(object sender, EventArgs e);
        public event OnUpdateInstalledEventHandler UpdateInstalled;
        protected virtual void OnUpdateInstalled(EventArgs e)
        {
            if (UpdateInstalled != null) UpdateInstalled(this, e);
        }

        public delegate void OnUpdateDownloadErrorEventHandler(object sender, EventArgs e);
        public event OnUpdateDownloadErrorEventHandler UpdateDownloadError;
        protected virtual void OnUpdateDownloadError(EventArgs e)
        {
            if (UpdateDownloadError != null) UpdateDownloadError(this, e);
        }

        public delegate void OnUpdateInstallErrorEventHandler(object sender, EventArgs e);
        public event OnUpdateInstallErrorEventHandler UpdateInstallError;
        protected virtual void OnUpdateInstallError(EventArgs e)
        {
            if (UpdateInstallError != null) UpdateInstallError(this, e);
        }

        public delegate void OnLogEventHandler(object sender, LogEventArgs e);
        public event OnLogEventHandler UpdateLog;
        protected virtual void OnUpdateLog(LogEventArgs e)
        {
            if (UpdateLog != null) UpdateLog(this, e);
        }
    }
}
