/*
 * Looks up user-facing strings by key through one ResourceManager over the assembly's embedded
 * Strings resource.
 */
using System.Resources;

namespace Keysight.Wfe.Resources
{
    /// <summary>
    /// The library's user-facing strings, from Resources/Strings.resx.
    /// </summary>
    public static class ResourceLocator
    {
        private static readonly ResourceManager m_oResourceManager =
            new ResourceManager("Keysight.Wfe.FileOperations.Resources.Strings", typeof(ResourceLocator).Assembly);

        public static string GetString(string strKey)
        {
            // Returns null when no resource has this key.
            return m_oResourceManager.GetString(strKey);
        }
    }
}
