/*
 * Reads and writes the service's persisted state as named values under the HKEY_LOCAL_MACHINE
 * Software\GALSAREN key. The values cover update bookkeeping (downloaded version and path,
 * failed-install count, pending action, install-started flag), the recorded add-in and server
 * versions, and remote settings such as proxy, port, password, internet access and auto-update.
 * Each getter opens the key read-only, closes it after reading, and returns a default (empty
 * string, 0 or false) when the key or value is missing. Each setter creates the key if needed.
 * Flags are stored as the integers 1 or 0. Registry key names are case-insensitive, so the
 * "SOFTWARE" and "Software" spellings address the same key.
 */
using System;
using Microsoft.Win32;

namespace GALSAREN_Service
{
    /// <summary>
    /// access to registry settings
    /// </summary>
    public class Settings
    {
        #region version info

        /// <summary>
        /// True only when both a downloaded version and its file path are recorded; the service
        /// sets both together after a successful download and clears both at startup and after a
        /// failed download.
        /// </summary>
        public static bool IsUpdatePending()
        {
            if (!(getAvailableUpdateVersion() == String.Empty) && !(getAvailableUpdatePath() == String.Empty))
            {
                return true;
            }
            
            return false;
        }

        public static String getAvailableUpdateVersion()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("Software\\GALSAREN", false);
            if (subkey != null)
            {
                // The second argument is returned when the value name is missing; the cast expects
                // the stored value to be a string.
                var result = subkey.GetValue("UpdateVersion", String.Empty);
                subkey.Close();
                return (String)result;
            }

            return String.Empty;
        }

        public static void setAvailableUpdateVersion(String version)
        {
            // CreateSubKey opens the key for writing and creates it if absent, so the first setter
            // call also creates the key.
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("Software\\GALSAREN");
            if (subkey != null)
            {
                subkey.SetValue("UpdateVersion", version);
                subkey.Close();
            }

            return;
        }

        public static String getAvailableUpdatePath()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("Software\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("UpdatePath", String.Empty);
                subkey.Close();
                return (String)result;
            }

            return String.Empty;
        }

        public static void setAvailableUpdatePath(String path)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("Software\\GALSAREN");
            if (subkey != null)
            {
                subkey.SetValue("UpdatePath", path);
                subkey.Close();
            }

            return;
        }

        public static int getUpdateErrorCounter()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GALSAREN", false);
            if (subkey != null)
            {
                // Defaults to 0 when absent. The service treats a count above 3 as too many failed
                // installs: it stops checking for updates and no longer offers or installs them.
                var result = subkey.GetValue("UpdateErrors", 0);
                subkey.Close();
                return (int)result;
            }

            return 0;
        }

        public static void setUpdateErrorCounter(int errorCount)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("Software\\GALSAREN");
            if (subkey != null)
            {
                subkey.SetValue("UpdateErrors", errorCount);
                subkey.Close();
            }

            return;
        }

        /// <summary>
        /// what server should do
        /// </summary>
        public static int UPDATEACTION_NONE = 0;
        /// <summary>
        /// The service loop reads UpdateActions on every pass; INSTALL_ADDIN makes it kill ehmsas
        /// processes, reset the action and the install flag, and request a server start.
        /// </summary>
        public static int UPDATEACTION_INSTALL_SERVER = 1;
        public static int UPDATEACTION_INSTALL_ADDIN = 2;

        public static int getUpdateActions()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GALSAREN", false);
            if (subkey != null)
            {
                // Passing UPDATEACTION_NONE as the default means a missing value reads as no
                // action.
                var result = subkey.GetValue("UpdateActions", UPDATEACTION_NONE);
                subkey.Close();
                return (int)result;
            }

            return UPDATEACTION_NONE;
        }

        public static void setUpdateActions(int updateAction)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("Software\\GALSAREN");
            if (subkey != null)
            {
                subkey.SetValue("UpdateActions", updateAction);
                subkey.Close();
            }

            return;
        }

        /// <summary>
        /// True only when UpdateStarted holds exactly 1; any other integer, a missing value or a
        /// missing key reads as false.
        /// </summary>
        public static bool getUpdateInstallingStarted()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("UpdateStarted", 0);
                subkey.Close();
                if ((int)result == 1)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// installUpdate sets this to true before sending the install request, and StartService
        /// reads it at startup to judge whether the last install completed.
        /// </summary>
        public static void setUpdateInstallingStarted(bool started)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("Software\\GALSAREN");
            if (subkey != null)
            {
                if (started)
                    subkey.SetValue("UpdateStarted", 1);
                else
                    subkey.SetValue("UpdateStarted", 0);

                subkey.Close();
            }

            return;
        }

        public static String getAddinVersion()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("Software\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("AddinVersion", String.Empty);
                subkey.Close();
                return (String)result;
            }

            return String.Empty;
        }

        /// <summary>
        /// Any non-empty AddinVersion counts as installed; the version text itself is not checked.
        /// </summary>
        public static bool isAddinInstalled()
        {
            if (getAddinVersion() != String.Empty)
                return true;

            return false;
        }
       
        /// <summary>
        /// Compared with the recorded update version at startup to see whether an interrupted
        /// install finished; while it is empty, the service runs no update checks.
        /// </summary>
        public static String getServerVersion()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("Software\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("ServerVersion", String.Empty);
                subkey.Close();
                return (String)result;
            }

            return String.Empty;
        }

        public static String getServerPath()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("Software\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("ServerPath", String.Empty);
                subkey.Close();
                return (String)result;
            }

            return String.Empty;
        }

        #endregion

        #region service socket

        /// <summary>
        /// true = enabled , false = disabled
        /// </summary>
        public static void setServiceSocket(bool enabled)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\GALSAREN");
            if (subkey != null)
            {
                int socket = 0;

                if (enabled)
                    socket = 1;

                // Written explicitly as a DWORD holding 1 or 0.
                subkey.SetValue("ServiceSocket", socket, RegistryValueKind.DWord);
                subkey.Close();
            }
        }

        #endregion

        #region proxy server

        public static String getProxy()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("Software\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("Proxy", String.Empty);
                subkey.Close();
                return (String)result;
            }

            return String.Empty;
        }

        /// <summary>
        /// An empty string is stored when the proxy command carries #NONE#; getProxy then returns
        /// empty and the service passes that to the updater unchanged.
        /// </summary>
        public static void setProxy(String proxy)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("Software\\GALSAREN");
            if (subkey != null)
            {
                subkey.SetValue("Proxy", proxy);
                subkey.Close();
            }

            return; 
        }

        #endregion

        #region auto-update

        public static bool getAutoUpdate()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("AutoUpdate", 0);
                subkey.Close();
                // Only the integer 1 means enabled; setAutoUpdate writes a DWORD, which matches
                // this int cast.
                if ((int)result == 1)
                    return true;
            }

            return false;
        }

        public static void setAutoUpdate(bool enabled)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\GALSAREN");
            if (subkey != null)
            {
                int autoUpdate = 0;

                if (enabled)
                    autoUpdate = 1;

                subkey.SetValue("AutoUpdate", autoUpdate, RegistryValueKind.DWord);
                subkey.Close();
            }

            return;
        }
        #endregion

        #region server port

        /// <summary>
        /// The port is kept as text exactly as received in the settings command; it is not parsed
        /// or range-checked here.
        /// </summary>
        public static String getPort()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("Software\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("ServerPort", String.Empty);
                subkey.Close();
                return (String)result;
            }

            return String.Empty;
        }

        public static void setPort(String port)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("Software\\GALSAREN");
            if (subkey != null)
            {
                subkey.SetValue("ServerPort", port);
                subkey.Close();
            }

            return;
        }

        #endregion

        #region remote password

        public static String getPwd()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("Software\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("Pwd", String.Empty);
                subkey.Close();
                return (String)result;
            }

            return String.Empty;
        }

        /// <summary>
        /// The value is written exactly as received from the settings command, as a string value.
        /// </summary>
        public static void setPwd(String value)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("Software\\GALSAREN");
            if (subkey != null)
            {
                subkey.SetValue("Pwd", value);
                subkey.Close();
            }

            return;
        }

        #endregion

        #region remote access

        public static bool getAllowInternet()
        {
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GALSAREN", false);
            if (subkey != null)
            {
                var result = subkey.GetValue("AllowInternet", 0);
                subkey.Close();
                // Same 1-or-0 convention as the other flags: a missing key or any value other than
                // 1 reads as false.
                if ((int)result == 1)
                    return true;
            }

            return false;
        }

        public static void setAllowInternet(bool enabled)
        {
            RegistryKey subkey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\GALSAREN");
            if (subkey != null)
            {
                int allowInternet = 0;

                if (enabled)
                    allowInternet = 1;

                subkey.SetValue("AllowInternet", allowInternet, RegistryValueKind.DWord);
                subkey.Close();
            }

            return;
        }
        #endregion

    }
}
