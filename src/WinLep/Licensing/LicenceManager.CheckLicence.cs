/*
 * Validates the stored licence file and ties it to this machine. CheckLicenceFile runs the expiry
 * and signature checks, then compares a hardware id held in the licence features with the current
 * one. ValidateLicence repeats these checks under syncRoot, asks the licence server to confirm the
 * licence and, on success, fills LicensedTo and ExpirationDate. TimeoutWebClient is a WebClient
 * whose requests give up after four seconds.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using LeptonUI.Properties;
using LeptonUI.Strings;
using WinLep.Common;
using WinLep.Validation;

namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool CheckLicenceFile(out bool expiredOrInvalidLicence, out DateTime expirationDate)
		{
			expiredOrInvalidLicence = false;
			expirationDate = DateTime.MinValue;

			string licenceFile = Path.Combine(
				GetDataDirectory(),
				StringTable.Get(1912));
			if (!File.Exists(licenceFile))
			{
				return false;
			}

			License licence = License.Load(File.ReadAllText(licenceFile));
			IEnumerable<IValidationError> licenceErrors =
				LicenceValidation.Signature(
					LicenceValidation.ExpirationDate(
						LicenceValidation.Start(licence))
				.End(),
				StringTable.Get(1938)).Validate();

			bool licenceIsValid = true;
			foreach (IValidationError licenceError in licenceErrors)
			{
				licenceIsValid = false;
				if (licenceError is LicenceExpiredError)
				{
					expiredOrInvalidLicence = true;
					expirationDate = licence.Expiration;
				}
			}

			if (!licenceIsValid)
				return false;

			string currentHardwareId = HardwareId.Value();
			// A licence that passes validation but carries another hardware id is rejected, and
			// the out flag stays false.
			if (licence.ProductFeatures.Get(StringTable.Get(2750)) != currentHardwareId)
				return false;

			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool ValidateLicence()
		{
			// The lock is held for the whole check so concurrent callers don't interleave reading
			// the file and writing LicensedTo and ExpirationDate.
			lock (syncRoot)
			{
				string serviceUrl = Settings.Default.LicenceServer + StringTable.Get(2762);

				string licenceFile = Path.Combine(
					GetDataDirectory(),
					StringTable.Get(1912));
				if (!File.Exists(licenceFile))
				{
					return false;
				}

				License licence = License.Load(File.ReadAllText(licenceFile));
				IEnumerable<IValidationError> licenceErrors =
					LicenceValidation.Signature(
						LicenceValidation.ExpirationDate(
							LicenceValidation.Start(licence))
					.End(),
					StringTable.Get(1938)).Validate();

				bool licenceIsValid = true;
				foreach (IValidationError licenceError in licenceErrors)
				{
					licenceIsValid = false;
					// With any validation error, ExpirationDate still gets the licence's expiry
					// even though the result is false.
					ExpirationDate = licence.Expiration;
				}

				if (licenceIsValid)
				{
					string currentHardwareId = HardwareId.Value();
					if (licence.ProductFeatures.Get(StringTable.Get(2750)) != currentHardwareId)
						return false;

					try
					{
						WebClient client = new WebClient();
						// The checksum is an MD5 of the hardware id, a licence feature value and a
						// fixed suffix, the same scheme RequestLicence uses when asking for a new
						// licence.
						string checksum = Helpers.Md5Hash(currentHardwareId + licence.ProductFeatures.Get(StringTable.Get(2774)) + StringTable.Get(2788));
						string response = client.DownloadString(serviceUrl + currentHardwareId
							+ StringTable.Get(2868) + licence.ProductFeatures.Get(StringTable.Get(2774))
							+ StringTable.Get(2882) + checksum);
						// Only this one server reply rejects the licence; any exception from the
						// request is caught below, so the method still returns true.
						if (response == StringTable.Get(2896))
							return false;

						LicensedTo = System.Web.HttpUtility.UrlDecode(licence.Customer.Name) + StringTable.Get(2902) + System.Web.HttpUtility.UrlDecode(licence.Customer.Email);
						ExpirationDate = licence.Expiration;
					}
					catch
					{
					}
				}

				return licenceIsValid;
			}
		}

		private class TimeoutWebClient
			: WebClient
		{

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			protected override WebRequest GetWebRequest(Uri address)
			{
				WebRequest w = base.GetWebRequest(address);
				// Timeout is in milliseconds, so each request waits at most 4000 ms.
				w.Timeout = 4000;
				return w;
			}
		}
	}
}
