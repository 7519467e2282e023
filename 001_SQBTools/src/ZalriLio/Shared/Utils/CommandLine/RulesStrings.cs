/*
 * Gives typed access to two messages stored by key in an embedded resource set, fetched through a
 * ResourceManager built on first use and a settable Culture.
 */
using System;
using System.Globalization;
using System.Resources;

namespace ZalriLio.Shared.Utils.CommandLine
{
    /// <summary>
    /// The messages of the include/exclude rules (RulesStrings.resx).
    /// </summary>
    internal static class RulesStrings
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    // A base name that does not match the embedded resource makes the first
                    // GetString call throw MissingManifestResourceException.
                    resourceManager = new ResourceManager("ZalriLio.Shared.Utils.CommandLine.RulesStrings", typeof(RulesStrings).Assembly);
                }
                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ERR_NULLDEFINITION
        {
            get { return ResourceManager.GetString("ERR_NULLDEFINITION", Culture); }
        }

        internal static string ERR_ALLDISALLOWED
        {
            get { return ResourceManager.GetString("ERR_ALLDISALLOWED", Culture); }
        }
    }
}
