/*
 * Empty public instance constructor; all licence state lives in static members.
 */
namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		public LicenceManager() { }
	}
}
