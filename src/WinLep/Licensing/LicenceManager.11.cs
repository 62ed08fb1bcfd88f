using System.IO;

namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveLicence()
		{
			try
			{
				if (File.Exists(Path.Combine(GetDataDirectory(), ADLJGOKFHEFAOOPEAMPAFOKDFLLKJDEJNNJJ.CNKGKJINKEJCDLODCCKCMGOFEBKEBPANNJFN.JMMEDIMONPMIFBNHLPANNEDIELLIHHNLAHEF(1912))))
					File.Delete(Path.Combine(GetDataDirectory(), ADLJGOKFHEFAOOPEAMPAFOKDFLLKJDEJNNJJ.CNKGKJINKEJCDLODCCKCMGOFEBKEBPANNJFN.JMMEDIMONPMIFBNHLPANNEDIELLIHHNLAHEF(1912)));
			}
			catch
			{ }
			RefreshLicenceState();
		}
	}
}
