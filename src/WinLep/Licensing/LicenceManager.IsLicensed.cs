/*
 * Reports whether the last refresh found a valid licence, reading the state under syncRoot.
 */
namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool IsLicensed()
		{
			lock (syncRoot)
			{
				return licenceState == LicenceState.Valid;
			}
		}
	}
}
