using System;
using WinLep.Common;

namespace WinLep.Licensing
{
    internal static class HardwareId
    {
        /// <summary>
        /// The same on every run on one machine; a licence carries the value it was issued for.
        /// </summary>
        public static string Value()
        {
            return Helpers.Md5Hash(Environment.MachineName + Environment.ProcessorCount);
        }
    }
}
