/*
 * Looks up the localized message texts for argument-definition checks in the embedded
 * ArgDefinitionStrings resources. Every accessor passes Culture, so setting it picks the language
 * for all of them at once. A key absent from the resources gives null, while a resource set that
 * cannot be found makes the ResourceManager throw MissingManifestResourceException on the first
 * lookup.
 */
using System;
using System.Globalization;
using System.Resources;

namespace ZalriLio.Shared.Utils.CommandLine
{
    /// <summary>
    /// The messages about single argument definitions (ArgDefinitionStrings.resx).
    /// </summary>
    internal static class ArgDefinitionStrings
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Created on the first lookup and reused afterwards.
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("ZalriLio.Shared.Utils.CommandLine.ArgDefinitionStrings", typeof(ArgDefinitionStrings).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// Null until set, and while null lookups use the current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string ERR_CONVERTTOINT
        {
            // Each property returns the text stored under the key spelled as its own name.
            get { return ResourceManager.GetString("ERR_CONVERTTOINT", Culture); }
        }

        internal static string ERR_DUPLICATIONENUMVALUEALIAS
        {
            get { return ResourceManager.GetString("ERR_DUPLICATIONENUMVALUEALIAS", Culture); }
        }

        internal static string ERR_INVALUETOBIG
        {
            get { return ResourceManager.GetString("ERR_INVALUETOBIG", Culture); }
        }

        /// <summary>
        /// Reads its own key, a separate entry from ERR_INVALUETOBIG above.
        /// </summary>
        internal static string ERR_INVALUETOOBIG
        {
            get { return ResourceManager.GetString("ERR_INVALUETOOBIG", Culture); }
        }

        internal static string ERR_INVALUETYPE
        {
            get { return ResourceManager.GetString("ERR_INVALUETYPE", Culture); }
        }

        internal static string ERR_MAX_INVALUETOOBIG
        {
            get { return ResourceManager.GetString("ERR_MAX_INVALUETOOBIG", Culture); }
        }

        internal static string ERR_MAX_TYPEINVALID
        {
            get { return ResourceManager.GetString("ERR_MAX_TYPEINVALID", Culture); }
        }

        internal static string ERR_MIN_TYPEINVALID
        {
            get { return ResourceManager.GetString("ERR_MIN_TYPEINVALID", Culture); }
        }

        internal static string ERR_MINLTMAX
        {
            get { return ResourceManager.GetString("ERR_MINLTMAX", Culture); }
        }

        internal static string ERR_NODEFAULT
        {
            get { return ResourceManager.GetString("ERR_NODEFAULT", Culture); }
        }

        internal static string ERR_NOMINMAX
        {
            get { return ResourceManager.GetString("ERR_NOMINMAX", Culture); }
        }

        internal static string ERR_NONZEROVALUES
        {
            get { return ResourceManager.GetString("ERR_NONZEROVALUES", Culture); }
        }

        internal static string ERR_OUTOFRANGE
        {
            get { return ResourceManager.GetString("ERR_OUTOFRANGE", Culture); }
        }

        internal static string ERR_RANGE_NOTALLOWED
        {
            get { return ResourceManager.GetString("ERR_RANGE_NOTALLOWED", Culture); }
        }

        internal static string ERR_REQUIREDINRANGE
        {
            get { return ResourceManager.GetString("ERR_REQUIREDINRANGE", Culture); }
        }

        internal static string ERR_VALUE_TOO_BIG
        {
            get { return ResourceManager.GetString("ERR_VALUE_TOO_BIG", Culture); }
        }

        /// <summary>
        /// Reads ERR_DEFINITIONALREADYSET, a key that does not match the method name, so search the
        /// resources by that key.
        /// </summary>
        internal static string E_ArgDefnAlreadyInit()
        {
            return ResourceManager.GetString("ERR_DEFINITIONALREADYSET", Culture);
        }

        /// <summary>
        /// A method rather than a property, like the next one; it reads the key ERR_NOSUBTYPES.
        /// </summary>
        internal static string E_NoSubTypes()
        {
            return ResourceManager.GetString("ERR_NOSUBTYPES", Culture);
        }

        /// <summary>
        /// Reads the key ERR_TOOFEWSUBTYPES.
        /// </summary>
        internal static string E_TooFewSubTypes()
        {
            return ResourceManager.GetString("ERR_TOOFEWSUBTYPES", Culture);
        }
    }
}
