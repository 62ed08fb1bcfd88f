/*
 * Checks the stored licence file as an evaluation licence. It returns true only when the file
 * exists and the expiry and signature checks report no error, and it uses the out parameters to
 * report when an expiry error was found.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LeptonUI.Strings;
using WinLep.Validation;

namespace WinLep.Licensing
{
	partial class LicenceManager
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool CheckEvaluation(out bool expiredOrInvalidTrial, out DateTime expiratioDate)
		{
			expiredOrInvalidTrial = false;
			expiratioDate = DateTime.MinValue;

			string evaluationFile = Path.Combine(
				GetDataDirectory(),
				StringTable.Get(1912));
			if (!File.Exists(evaluationFile))
			{
				return false;
			}

			License licence = License.Load(File.ReadAllText(evaluationFile));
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
				// Only an expiry error sets the out flag and the date; any other error just makes
				// the result false.
				if (licenceError is LicenceExpiredError)
				{
					expiredOrInvalidTrial = true;
					expiratioDate = licence.Expiration;
				}
			}

			return licenceIsValid;
		}
	}
}
