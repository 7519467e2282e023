/*
 * Gives typed, read-only access to the messages of one embedded resource set, each property
 * fetching its text by key on every read. All lookups go through a single ResourceManager that is
 * created on first use and kept for the life of the process, and through the settable Culture, so
 * setting Culture before reading a property changes the language of every later read. The keys are
 * plain strings, so a key with no entry in the resources yields null rather than a compile-time
 * error.
 */
using System;
using System.Globalization;
using System.Resources;

namespace ZalriLio.Shared.Utils.CommandLine
{
    /// <summary>
    /// The messages of the command-line parser and of the spec loader (Strings.resx).
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// Holds the shared manager once the ResourceManager getter has run; only that getter
        /// assigns it.
        /// </summary>
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Creation waits for the first property read; the check takes no lock, so
                // concurrent first reads may each construct a manager before one of them is kept.
                if (resourceManager == null)
                {
                    // The base name must equal the manifest name of the embedded resources in the
                    // assembly holding this class, or the first GetString call throws
                    // MissingManifestResourceException. Other cultures are looked up in satellite
                    // assemblies of that assembly, falling back to the neutral resources.
                    resourceManager = new ResourceManager("ZalriLio.Shared.Utils.CommandLine.Strings", typeof(Strings).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// Left null, GetString uses the current thread's CurrentUICulture; a value set here
        /// applies to every property of this class, on all threads.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Every property follows this pattern: the key is the property name as a string, read
        /// fresh on each access, so nothing here caches the text or its culture. Renaming a
        /// property does not change its key, and a key missing from the resources returns null.
        /// </summary>
        internal static string ERR_BOTH
        {
            get { return ResourceManager.GetString("ERR_BOTH", Culture); }
        }

        internal static string ERR_DEPENDENTEXCLUSION
        {
            get { return ResourceManager.GetString("ERR_DEPENDENTEXCLUSION", Culture); }
        }

        internal static string ERR_DUPLICATEARGDEF
        {
            get { return ResourceManager.GetString("ERR_DUPLICATEARGDEF", Culture); }
        }

        internal static string ERR_DUPLICATEENUMDEF
        {
            get { return ResourceManager.GetString("ERR_DUPLICATEENUMDEF", Culture); }
        }

        internal static string ERR_EXCLUDINGDEPENDENCY
        {
            get { return ResourceManager.GetString("ERR_EXCLUDINGDEPENDENCY", Culture); }
        }

        internal static string ERR_INVALIDARGOVERRIDE
        {
            get { return ResourceManager.GetString("ERR_INVALIDARGOVERRIDE", Culture); }
        }

        internal static string ERR_INVALIDCOMPOUNDENUMREF
        {
            get { return ResourceManager.GetString("ERR_INVALIDCOMPOUNDENUMREF", Culture); }
        }

        internal static string ERR_INVALIDCOMPOUNDTYPE
        {
            get { return ResourceManager.GetString("ERR_INVALIDCOMPOUNDTYPE", Culture); }
        }

        internal static string ERR_INVALIDENUMDEFAULT
        {
            get { return ResourceManager.GetString("ERR_INVALIDENUMDEFAULT", Culture); }
        }

        internal static string ERR_INVALIDENUMOVERRIDE
        {
            get { return ResourceManager.GetString("ERR_INVALIDENUMOVERRIDE", Culture); }
        }

        internal static string ERR_INVALIDENUMREF
        {
            get { return ResourceManager.GetString("ERR_INVALIDENUMREF", Culture); }
        }

        internal static string ERR_INVALIDMETADEFNAMESPACE
        {
            get { return ResourceManager.GetString("ERR_INVALIDMETADEFNAMESPACE", Culture); }
        }

        internal static string ERR_MISSINGREQUIRED
        {
            get { return ResourceManager.GetString("ERR_MISSINGREQUIRED", Culture); }
        }

        internal static string ERR_NOCOMPOUNDTYPE
        {
            get { return ResourceManager.GetString("ERR_NOCOMPOUNDTYPE", Culture); }
        }

        internal static string ERR_OUTPUTFILEEXISTS
        {
            get { return ResourceManager.GetString("ERR_OUTPUTFILEEXISTS", Culture); }
        }

        internal static string ERR_PARSEMETADEFINITION
        {
            get { return ResourceManager.GetString("ERR_PARSEMETADEFINITION", Culture); }
        }

        internal static string ERR_REDIRECTING
        {
            get { return ResourceManager.GetString("ERR_REDIRECTING", Culture); }
        }

        internal static string ERR_REQUIREDEXCLUDED
        {
            get { return ResourceManager.GetString("ERR_REQUIREDEXCLUDED", Culture); }
        }

        internal static string ERR_SELFDEPENDENCY
        {
            get { return ResourceManager.GetString("ERR_SELFDEPENDENCY", Culture); }
        }

        internal static string ERR_SELFEXCLUSION
        {
            get { return ResourceManager.GetString("ERR_SELFEXCLUSION", Culture); }
        }

        internal static string ERR_UNDEFINEDDEPENDENCY
        {
            get { return ResourceManager.GetString("ERR_UNDEFINEDDEPENDENCY", Culture); }
        }

        internal static string ERR_UNDEFINEDEXCLUSION
        {
            get { return ResourceManager.GetString("ERR_UNDEFINEDEXCLUSION", Culture); }
        }

        internal static string ERR_UNUSABLEARGUMENT
        {
            get { return ResourceManager.GetString("ERR_UNUSABLEARGUMENT", Culture); }
        }

        internal static string ERR_VALIDATEMETADEFINITION
        {
            get { return ResourceManager.GetString("ERR_VALIDATEMETADEFINITION", Culture); }
        }

        /// <summary>
        /// From here to ERR_UNSUPPORTEDARGUMENT the keys no longer run in alphabetical order;
        /// lookup is by key, so the order of declarations has no effect.
        /// </summary>
        internal static string ERR_UNKNOWNARGUMENT
        {
            get { return ResourceManager.GetString("ERR_UNKNOWNARGUMENT", Culture); }
        }

        internal static string ERR_UNEXPECTEDVALUE
        {
            get { return ResourceManager.GetString("ERR_UNEXPECTEDVALUE", Culture); }
        }

        internal static string ERR_NOVALUEALLOWED
        {
            get { return ResourceManager.GetString("ERR_NOVALUEALLOWED", Culture); }
        }

        internal static string ERR_VALUEREQUIRED
        {
            get { return ResourceManager.GetString("ERR_VALUEREQUIRED", Culture); }
        }

        internal static string ERR_REPEATEDARGUMENT
        {
            get { return ResourceManager.GetString("ERR_REPEATEDARGUMENT", Culture); }
        }

        internal static string ERR_INVALIDENUMVALUE
        {
            get { return ResourceManager.GetString("ERR_INVALIDENUMVALUE", Culture); }
        }

        internal static string ERR_COMPOUNDVALUECOUNT
        {
            get { return ResourceManager.GetString("ERR_COMPOUNDVALUECOUNT", Culture); }
        }

        internal static string ERR_MISSINGDEPENDENCY
        {
            get { return ResourceManager.GetString("ERR_MISSINGDEPENDENCY", Culture); }
        }

        internal static string ERR_EXCLUDEDARGUMENT
        {
            get { return ResourceManager.GetString("ERR_EXCLUDEDARGUMENT", Culture); }
        }

        internal static string ERR_UNSUPPORTEDARGUMENT
        {
            get { return ResourceManager.GetString("ERR_UNSUPPORTEDARGUMENT", Culture); }
        }

        /// <summary>
        /// The FORMAT_, LOG_, PROMPT_ and TEXT_ keys come from the same resource set and Culture as
        /// the ERR_ keys, so one Culture setting switches all of them together.
        /// </summary>
        internal static string FORMAT_DEBUG
        {
            get { return ResourceManager.GetString("FORMAT_DEBUG", Culture); }
        }

        internal static string FORMAT_ERROR
        {
            get { return ResourceManager.GetString("FORMAT_ERROR", Culture); }
        }

        internal static string FORMAT_FATALERROR
        {
            get { return ResourceManager.GetString("FORMAT_FATALERROR", Culture); }
        }

        internal static string FORMAT_UNHANDLEDEXCEPTION
        {
            get { return ResourceManager.GetString("FORMAT_UNHANDLEDEXCEPTION", Culture); }
        }

        internal static string FORMAT_WARNING
        {
            get { return ResourceManager.GetString("FORMAT_WARNING", Culture); }
        }

        internal static string LOG_REDIRECTING
        {
            get { return ResourceManager.GetString("LOG_REDIRECTING", Culture); }
        }

        internal static string PROMPT_MOREINFO
        {
            get { return ResourceManager.GetString("PROMPT_MOREINFO", Culture); }
        }

        /// <summary>
        /// Adding a message means adding both an entry to the resources and a property here whose
        /// key string matches that entry's name exactly.
        /// </summary>
        internal static string TEXT_CAUSEDBY
        {
            get { return ResourceManager.GetString("TEXT_CAUSEDBY", Culture); }
        }
    }
}
