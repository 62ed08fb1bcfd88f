/*
 * Makes an empty folder under the system temp path, named by a new Guid so each call gets its own.
 */
using System;
using System.IO;

namespace LeptonUI.Tests
{
    internal static class TempFolder
    {
        public static string Create()
        {
            var folder = Path.Combine(Path.GetTempPath(), "LeptonUI.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
