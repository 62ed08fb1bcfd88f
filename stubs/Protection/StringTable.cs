// Stand-in for the obfuscator's hidden-string runtime that the shipped build carried. The hidden
// strings are not decoded: Get returns the id itself, and GetFlag is false.
using System.Globalization;

namespace LeptonUI.Strings
{
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        internal static bool GetFlag(int id)
        {
            return false;
        }
    }
}
