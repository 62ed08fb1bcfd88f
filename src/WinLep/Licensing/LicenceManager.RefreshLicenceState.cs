/*
 * Marks the state as Checking and runs ValidateLicence. It then stores Valid or Invalid from the
 * result and notifies any LicenceStateChanged subscribers.
 */
namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void RefreshLicenceState()
		{
			licenceState = LicenceState.Checking;

			if (ValidateLicence())
			{
				licenceState = LicenceState.Valid;
			}
			else
			{
				licenceState = LicenceState.Invalid;
			}

			if (LicenceStateChanged != null)
				LicenceStateChanged();
		}
	}
}
