/*
 * Requests a licence for a key from the licence server and returns a message for the user. The
 * request carries the hardware id, the key and an MD5 checksum. Known server replies map to fixed
 * or resource messages, and any other reply is parsed as a licence. A licence that passes is saved
 * to the data directory and the state is refreshed.
 */
using System;
using System.IO;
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
		internal static string RequestLicence(string licenceKey)
		{
			// An empty result means no error so far; the save step below runs only while it stays
			// empty.
			string result = "";

			string hardwareId = HardwareId.Value();
			string checksum = Helpers.Md5Hash(hardwareId + licenceKey + StringTable.Get(2788));

			WebClient downloader = new WebClient();
			try
			{
				string licenceContent = downloader.DownloadString(
					Settings.Default.LicenceServer +
					StringTable.Get(2762) + hardwareId +
					StringTable.Get(2868) + licenceKey +
					StringTable.Get(2882) + checksum);
				if (licenceContent == StringTable.Get(2912))
					result = StringTable.Get(2918) + Settings.Default.SupportContact;
				else if (licenceContent == StringTable.Get(3032))
					result = Helpers.GetResourceString(StringTable.Get(3038));
				else if (licenceContent == StringTable.Get(2896))
					result = Helpers.GetResourceString(StringTable.Get(3074));
				else if (licenceContent == StringTable.Get(3108))
					result = StringTable.Get(3114) + Settings.Default.SupportContact;
				else if (licenceContent == StringTable.Get(3242))
					result = StringTable.Get(3248) + Settings.Default.SupportContact + StringTable.Get(3370);
				else if (licenceContent.StartsWith(StringTable.Get(3418)))
					result = StringTable.Get(3428) + Settings.Default.SupportContact + StringTable.Get(3370);
				else
				{
					foreach (IValidationError licenceError in LicenceValidation.Signature(LicenceValidation.ExpirationDate(LicenceValidation.Start(License.Load(licenceContent))).End(), StringTable.Get(1938)).Validate())
					{
						// Expired licences are still accepted here; only other validation errors,
						// such as a bad signature, block saving.
						if (!(licenceError is LicenceExpiredError))
							result = Helpers.GetResourceString(StringTable.Get(3550));
					}

					if (result.Length == 0)
					{
						File.WriteAllText(
							Path.Combine(
								GetDataDirectory(),
								StringTable.Get(1912)),
							licenceContent);
						RefreshLicenceState();
						if (IsLicensed())
							result = StringTable.Get(3582);
						else
							result = StringTable.Get(3582);
					}
				}
			}
			catch (Exception ex)
			{
				// Network, parsing and file errors all end here and return a message with the
				// support contact and the exception text.
				result = StringTable.Get(3590) + Settings.Default.SupportContact + StringTable.Get(3694) + ex.ToString();
			}

			return result;
		}
	}
}
