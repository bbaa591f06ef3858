/*
 * Stand-ins for what the repository does not hold: the hidden strings of the part, the blob they
 * would be read from, and the rule of its licence keys. They decode nothing and accept no key.
 */
namespace App.Resources
{
    using System;

    /// <summary>
    /// Stand-in: the hidden strings are not decoded; every index gives the empty string.
    /// </summary>
    internal partial class EmbeddedResources
    {
        internal static string bp(int index)
        {
            return String.Empty;
        }
    }

    /// <summary>
    /// Stand-in: returns the bytes of the stream as they are, or null when there is no stream.
    /// </summary>
    internal partial class SharedState
    {
        internal static byte[] cz(System.IO.Stream stream)
        {
            if (stream == null)
                return null;
            System.IO.MemoryStream bytes = new System.IO.MemoryStream();
            stream.CopyTo(bytes);
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// Stand-in: the rule of the licence keys is not in the files, so every key is refused.
    /// </summary>
    internal class LicenseKeyValidator
    {
        internal static bool IsValid(string key)
        {
            return false;
        }
    }
}
