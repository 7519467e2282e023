/*
 * Fixed English message texts of the backup reader; the file-not-found, no-matching-index and
 * already-loaded messages hold a {0} placeholder that the caller fills in.
 */
namespace ZalriLio.BackupReader
{
	/// <summary>
	/// Messages of the backup-reading engine.
	/// </summary>
	internal static class Strings
	{
		public static string ErrorGenericInitFatalError()
		{
			return "The backup file could not be read.";
		}

		public static string ErrorFileNotFound()
		{
			// Returned unformatted and not localized: the caller must pass it through
			// string.Format with the file's name.
			return "The file '{0}' could not be found.";
		}

		public static string ErrorIndexDisabled()
		{
			return "The index is disabled.";
		}

		public static string ErrorNoMatchingIndex()
		{
			return "No index of table {0} matches the requested order.";
		}

		public static string ErrorSysTableAlreadyPopulated()
		{
			return "The system table {0} has already been loaded.";
		}

		public static string IntErrMissingClusteredIndexKey()
		{
			return "Internal error: a key of the clustered index is missing.";
		}

		public static string ProgressGettingBackupSets()
		{
			return "Reading the backup sets...";
		}
	}
}
