/*
 * Static setup: the state starts as NotChecked, so IsLicensed is false until RefreshLicenceState
 * runs, and the lock object exists before any use.
 */
using System;

namespace WinLep.Licensing
{
	internal partial class LicenceManager
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static LicenceManager()
		{
			licenceState = LicenceState.NotChecked;
			syncRoot = new object();
			ExpirationDate = DateTime.MinValue;
		}
	}
}
