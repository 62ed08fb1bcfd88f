/*
 * Builds the per-user application data path with a fixed subfolder and a trailing separator. It
 * creates the folder on first use so later file reads and writes there don't fail.
 */
using System;
using System.IO;
using LeptonUI.Strings;

namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetDataDirectory()
		{
			string baseDir;

			baseDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + StringTable.Get(1706) + Path.DirectorySeparatorChar;
			if (!Directory.Exists(baseDir))
			{
				Directory.CreateDirectory(baseDir);
			}
			return baseDir;
		}
	}
}
