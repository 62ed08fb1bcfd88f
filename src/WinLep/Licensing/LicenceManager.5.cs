using System;
using System.IO;

namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetDataDirectory()
		{
			string baseDir;

			baseDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + ADLJGOKFHEFAOOPEAMPAFOKDFLLKJDEJNNJJ.CNKGKJINKEJCDLODCCKCMGOFEBKEBPANNJFN.JMMEDIMONPMIFBNHLPANNEDIELLIHHNLAHEF(1706) + Path.DirectorySeparatorChar;
			if (!Directory.Exists(baseDir))
			{
				Directory.CreateDirectory(baseDir);
			}
			return baseDir;
		}
	}
}
