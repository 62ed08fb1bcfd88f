/*
 * Deletes the stored licence file, ignoring any file errors, then refreshes the state. Once the
 * file is gone, ValidateLicence returns false, so the state becomes Invalid.
 */
using System.IO;
using LeptonUI.Strings;

namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveLicence()
		{
			try
			{
				if (File.Exists(Path.Combine(GetDataDirectory(), StringTable.Get(1912))))
					File.Delete(Path.Combine(GetDataDirectory(), StringTable.Get(1912)));
			}
			catch
			{ }
			RefreshLicenceState();
		}
	}
}
