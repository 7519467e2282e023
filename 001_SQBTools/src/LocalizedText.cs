/*
 * Looks up localized strings by resource name through one ResourceManager built from this class's
 * type; a name that is not found gives null.
 */
using System.Resources;

internal static class LocalizedText
{
    //Dynamic method to retrieve strings
    public static string GetString(string ResourceName)
    {
        return (resMan.GetString(ResourceName));
    }

    private static readonly System.Resources.ResourceManager resMan = new System.Resources.ResourceManager(typeof(LocalizedText));
}
