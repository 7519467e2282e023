/*
 * Exposes the program's embedded strings, icons and bitmaps as static properties, each one a
 * lookup by its own key. Every property goes through ResourceManager, which is built on first use
 * from the assembly that holds this class. Each lookup passes Culture, so one setting picks the
 * language for all of them. Strings come back through GetString, and images come back through
 * GetObject cast to Icon or Bitmap. Nothing is kept here beyond the manager itself, so each
 * property read asks the manager again.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace ZalriLio.ObjectLevelRecovery.Properties
{
    /// <summary>
    /// The program's strings, icons and images, read from Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Stays null until ResourceManager is first read; from then on every property shares this
        /// one instance.
        /// </summary>
        private static ResourceManager resourceManager;
        /// <summary>
        /// Null until Culture is set; a null culture makes the manager use the thread's current UI
        /// culture for each lookup.
        /// </summary>
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // ReferenceEquals tests for null without going through any equality operator a
                // type might define.
                if (object.ReferenceEquals(resourceManager, null))
                {
                    // The base name must equal the namespace and class name under which the
                    // resources were embedded; if the assembly has no such resources, the first
                    // lookup throws MissingManifestResourceException.
                    resourceManager = new ResourceManager("ZalriLio.ObjectLevelRecovery.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// Setting this changes the language of every later read through these properties, not of
        /// values already read.
        /// </summary>
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Each string property returns the text stored under its key for Culture, falling back
        /// through parent cultures to the neutral resources; a key found nowhere gives null rather
        /// than an exception.
        /// </summary>
        internal static string MainFormSelectObjects
        {
            get { return ResourceManager.GetString("MainFormSelectObjects", resourceCulture); }
        }

        internal static string MainFormNObjectsSelected
        {
            get { return ResourceManager.GetString("MainFormNObjectsSelected", resourceCulture); }
        }

        internal static string DataRetrievalCanceled
        {
            get { return ResourceManager.GetString("DataRetrievalCanceled", resourceCulture); }
        }

        internal static string UnableRetrieveData
        {
            get { return ResourceManager.GetString("UnableRetrieveData", resourceCulture); }
        }

        internal static string ErrorReadingBackupObjects
        {
            get { return ResourceManager.GetString("ErrorReadingBackupObjects", resourceCulture); }
        }

        internal static string TrialWindowTitle
        {
            get { return ResourceManager.GetString("TrialWindowTitle", resourceCulture); }
        }

        internal static string OlrSqbProductSlogan
        {
            get { return ResourceManager.GetString("OlrSqbProductSlogan", resourceCulture); }
        }

        internal static string OlrNativeProductSlogan
        {
            get { return ResourceManager.GetString("OlrNativeProductSlogan", resourceCulture); }
        }

        /// <summary>
        /// Returned exactly as stored; nothing here checks or opens it.
        /// </summary>
        internal static string TrialFindOutMoreUrl
        {
            get { return ResourceManager.GetString("TrialFindOutMoreUrl", resourceCulture); }
        }

        internal static string LocalServers
        {
            get { return ResourceManager.GetString("LocalServers", resourceCulture); }
        }

        internal static string NetworkServers
        {
            get { return ResourceManager.GetString("NetworkServers", resourceCulture); }
        }

        internal static string Databases
        {
            get { return ResourceManager.GetString("Databases", resourceCulture); }
        }

        internal static string TableSqlMayOmitSomeArgs
        {
            get { return ResourceManager.GetString("TableSqlMayOmitSomeArgs", resourceCulture); }
        }

        /// <summary>
        /// GetObject returns the object stored under the key, and the cast throws
        /// InvalidCastException if that value is not an Icon; a missing key gives null, which casts
        /// without error.
        /// </summary>
        internal static Icon SQLRecoveryIcon
        {
            get { return (Icon)ResourceManager.GetObject("SQLRecoveryIcon", resourceCulture); }
        }

        internal static Icon sqlServerData
        {
            get { return (Icon)ResourceManager.GetObject("sqlServerData", resourceCulture); }
        }

        /// <summary>
        /// From here on each property casts to Bitmap; a value of another type stored under one of
        /// these keys fails at its first read, not when the program starts.
        /// </summary>
        internal static Bitmap DataErrorImage
        {
            get { return (Bitmap)ResourceManager.GetObject("DataErrorImage", resourceCulture); }
        }

        internal static Bitmap ChooseArrowImage
        {
            get { return (Bitmap)ResourceManager.GetObject("ChooseArrowImage", resourceCulture); }
        }

        internal static Bitmap ChooseObjectArrowImage
        {
            get { return (Bitmap)ResourceManager.GetObject("ChooseObjectArrowImage", resourceCulture); }
        }

        internal static Bitmap HelpContentsImage
        {
            get { return (Bitmap)ResourceManager.GetObject("HelpContentsImage", resourceCulture); }
        }

        internal static Bitmap RecoverObjectsImage
        {
            get { return (Bitmap)ResourceManager.GetObject("RecoverObjectsImage", resourceCulture); }
        }

        internal static Bitmap ViewScriptImage
        {
            get { return (Bitmap)ResourceManager.GetObject("ViewScriptImage", resourceCulture); }
        }

        internal static Bitmap ZalriLioLogoDull
        {
            get { return (Bitmap)ResourceManager.GetObject("ZalriLioLogoDull", resourceCulture); }
        }

        internal static Bitmap DEDData
        {
            get { return (Bitmap)ResourceManager.GetObject("DEDData", resourceCulture); }
        }

        internal static Bitmap DEDDataV2005
        {
            get { return (Bitmap)ResourceManager.GetObject("DEDDataV2005", resourceCulture); }
        }

        internal static Bitmap DEDDataV2008
        {
            get { return (Bitmap)ResourceManager.GetObject("DEDDataV2008", resourceCulture); }
        }

        internal static Bitmap DEDDataV2012
        {
            get { return (Bitmap)ResourceManager.GetObject("DEDDataV2012", resourceCulture); }
        }

        internal static Bitmap DEDDataLDF
        {
            get { return (Bitmap)ResourceManager.GetObject("DEDDataLDF", resourceCulture); }
        }

        internal static Bitmap SSMSITMDatabase
        {
            get { return (Bitmap)ResourceManager.GetObject("SSMSITMDatabase", resourceCulture); }
        }

        internal static Bitmap FileNotASqlBackup
        {
            get { return (Bitmap)ResourceManager.GetObject("FileNotASqlBackup", resourceCulture); }
        }

        internal static Bitmap ErrorOpeningFile
        {
            get { return (Bitmap)ResourceManager.GetObject("ErrorOpeningFile", resourceCulture); }
        }

        internal static Bitmap NativeOlr
        {
            get { return (Bitmap)ResourceManager.GetObject("NativeOlr", resourceCulture); }
        }

        internal static Bitmap MainFormNObjectsSelectedImage
        {
            get { return (Bitmap)ResourceManager.GetObject("MainFormNObjectsSelectedImage", resourceCulture); }
        }

        internal static Bitmap Emergency
        {
            get { return (Bitmap)ResourceManager.GetObject("Emergency", resourceCulture); }
        }

        internal static Bitmap LocalServersImage
        {
            get { return (Bitmap)ResourceManager.GetObject("LocalServersImage", resourceCulture); }
        }

        internal static Bitmap ChooseBackupFormOkCol
        {
            get { return (Bitmap)ResourceManager.GetObject("ChooseBackupFormOkCol", resourceCulture); }
        }

        internal static Bitmap FileNotABackup
        {
            get { return (Bitmap)ResourceManager.GetObject("FileNotABackup", resourceCulture); }
        }

        internal static Bitmap NoSqlBackupFiles
        {
            get { return (Bitmap)ResourceManager.GetObject("NoSqlBackupFiles", resourceCulture); }
        }

        internal static Bitmap ErrorFailedToRestoreObject
        {
            get { return (Bitmap)ResourceManager.GetObject("ErrorFailedToRestoreObject", resourceCulture); }
        }

        internal static Bitmap NetworkServersImage
        {
            get { return (Bitmap)ResourceManager.GetObject("NetworkServersImage", resourceCulture); }
        }
    }
}
