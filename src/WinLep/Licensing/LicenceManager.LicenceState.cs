/*
 * Licence state kept across calls, plus the lock object that guards licence checks.
 */
namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		private enum LicenceState
		{
			Checking = 0,
			Invalid = 1,
			Valid = 2,
			NotChecked = 3
		}

		private static LicenceState licenceState;
		private static object syncRoot;
	}
}
