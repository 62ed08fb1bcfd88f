using System;
using WinLep.Validation;

namespace WinLep.Licensing
{
    /// <summary>
    /// The rules a licence must pass: Start(licence), then ExpirationDate(...).End(), then
    /// Signature(..., publicKey).Validate().
    /// </summary>
    internal static class LicenceValidation
    {
        public static Validator Start(License licence)
        {
            return new Validator(licence);
        }

        public static IRuleCondition ExpirationDate(Validator validator)
        {
            var rule = validator.CreateRule();
            rule.SetCheck(model => ((License)model).Expiration > DateTime.Now);
            rule.SetError(new LicenceExpiredError());
            return validator;
        }

        /// <summary>
        /// Adds its rule to the same validator; Validate commits it.
        /// </summary>
        public static IValidator Signature(IValidator validator, string encodedPublicKey)
        {
            var rule = ((IRuleFactory)validator).CreateRule();
            rule.SetCheck(model => ((License)model).VerifySignature(encodedPublicKey));
            return validator;
        }
    }

    internal class LicenceExpiredError : ValidationError
    {
    }
}
