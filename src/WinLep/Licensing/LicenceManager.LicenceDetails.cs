/*
 * Shared licence details for display, plus an event raised after each state refresh.
 */
using System;

namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		internal static string LicensedTo;
		internal static DateTime ExpirationDate;
		public static LeptonUI.VoidEvent LicenceStateChanged;
	}
}
