using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Org.BouncyCastle.Security;
using WinLep.KeyManagement;
using WinLep.Model;

namespace WinLep.Licensing
{
    /// <summary>
    /// A licence as the licence server sends it and the licence file keeps it:
    /// &lt;License&gt;&lt;Expiration/&gt;&lt;Customer&gt;&lt;Name/&gt;&lt;Email/&gt;&lt;/Customer&gt;
    /// &lt;ProductFeatures&gt;&lt;Feature name="..."&gt;value&lt;/Feature&gt;&lt;/ProductFeatures&gt;&lt;Signature/&gt;&lt;/License&gt;.
    /// The signature is ECDSA over the element's text without the Signature element.
    /// </summary>
    internal class License : ModelBase
    {
        private string signedText;
        private string signature;

        public DateTime Expiration { get; private set; }

        public Customer Customer { get; private set; }

        public ProductFeatures ProductFeatures { get; private set; }

        public static License Load(string text)
        {
            var root = XElement.Parse(text);
            var customer = root.Element("Customer");
            var licence = new License
            {
                Expiration = (DateTime?)root.Element("Expiration") ?? DateTime.MinValue,
                Customer = new Customer
                {
                    Name = (string)customer?.Element("Name"),
                    Email = (string)customer?.Element("Email")
                },
                ProductFeatures = new ProductFeatures(
                    root.Elements("ProductFeatures").Elements("Feature")
                        .ToDictionary(feature => (string)feature.Attribute("name"), feature => feature.Value)),
                signature = (string)root.Element("Signature")
            };
            root.Elements("Signature").Remove();
            licence.signedText = root.ToString(SaveOptions.DisableFormatting);
            return licence;
        }

        /// <summary>
        /// False for a key or a signature that cannot be read, as for one that does not match.
        /// </summary>
        public bool VerifySignature(string encodedPublicKey)
        {
            try
            {
                var signer = SignerUtilities.GetSigner("SHA-256withECDSA");
                signer.Init(false, KeySerializer.DecodePublicKey(encodedPublicKey));
                var data = Encoding.UTF8.GetBytes(signedText);
                signer.BlockUpdate(data, 0, data.Length);
                return signer.VerifySignature(Convert.FromBase64String(signature));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    internal class Customer
    {
        public string Name { get; set; }

        public string Email { get; set; }
    }

    internal class ProductFeatures
    {
        private readonly Dictionary<string, string> features;

        public ProductFeatures(Dictionary<string, string> features)
        {
            this.features = features;
        }

        /// <summary>
        /// Null for a feature the licence does not carry.
        /// </summary>
        public string Get(string name)
        {
            string value;
            return features.TryGetValue(name, out value) ? value : null;
        }
    }
}
