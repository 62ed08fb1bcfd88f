/*
 * Tests LicenceManager's licence state, its request to the licence server and its check of the
 * licence file, and also the signature rule in LicenceValidation. Each test writes its own licence
 * file through WriteLicence or makes its own keys. Network tests use a local port where nothing
 * answers, or only an HttpListener the test starts. LicenceManager is used through static members,
 * so the tests set up the folder and detach listeners themselves.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using LeptonUI.Properties;
using LeptonUI.Strings;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using WinLep.KeyManagement;
using WinLep.Licensing;
using Xunit;

namespace LeptonUI.Tests
{
    /// <summary>
    /// The licence folder lies under ApplicationData, pointed at a new temporary folder for each
    /// test. No key made here is the program's, so no licence written here passes its check.
    /// </summary>
    public class LicenceTests
    {
        private readonly string licenceFile;

        public LicenceTests()
        {
            var appData = TempFolder.Create();
            // On Unix, .NET takes ApplicationData from XDG_CONFIG_HOME, and xUnit builds a new
            // instance for each test, so every test sees an empty licence folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            licenceFile = Path.Combine(appData, StringTable.Get(1706), StringTable.Get(1912));
        }

        [Fact]
        public void RefreshLicenceState_WithNoLicenceFile_TellsListenersTheProgramIsNotLicensed()
        {
            var raised = false;
            VoidEvent listener = () => raised = true;
            LicenceManager.LicenceStateChanged += listener;
            try
            {
                LicenceManager.RefreshLicenceState();
            }
            finally
            {
                // The static event would otherwise keep this listener for later tests.
                LicenceManager.LicenceStateChanged -= listener;
            }

            Assert.True(raised);
            Assert.False(LicenceManager.IsLicensed());
        }

        [Fact]
        public void RequestLicence_WithTheServerUnreachable_ReturnsTheErrorAndWritesNoLicence()
        {
            // Set through the indexer because the property has no setter; the port from ClosedPort
            // has no listener, so the request fails.
            Settings.Default["LicenceServer"] = "http://127.0.0.1:" + ClosedPort() + "/";

            var result = LicenceManager.RequestLicence("CODE");

            Assert.StartsWith(StringTable.Get(3590), result);
            Assert.Contains(typeof(WebException).FullName, result);
            Assert.False(File.Exists(licenceFile));
        }

        [Fact]
        public void RequestLicence_SendsCodeAndMachineAndMapsTheServersAnswer()
        {
            var port = ClosedPort();
            Settings.Default["LicenceServer"] = "http://127.0.0.1:" + port + "/";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                // Answers one request with the body StringTable.Get(2912) and returns the path it
                // was asked for.
                var answer = Task.Run(() =>
                {
                    var context = server.GetContext();
                    var url = context.Request.RawUrl;
                    var body = Encoding.UTF8.GetBytes(StringTable.Get(2912));
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                    return url;
                });

                var result = LicenceManager.RequestLicence("CODE");

                Assert.Equal(StringTable.Get(2918) + Settings.Default.SupportContact, result);
                // The request path is compared without its last 32 characters, which this test
                // does not check.
                Assert.Equal("/" + StringTable.Get(2762) + HardwareId.Value() + StringTable.Get(2868) + "CODE" + StringTable.Get(2882),
                    answer.Result.Substring(0, answer.Result.Length - 32));
            }
        }

        [Fact]
        public void LicenceFile_ThatDoesNotVerifyIsRefusedAndAnExpiredOneIsFlagged()
        {
            bool expired;
            DateTime expiration;
            // The fixed signature never verifies, so a licence expiring next year is refused
            // without being flagged as expired.
            WriteLicence(DateTime.Now.AddYears(1), null);
            Assert.False(LicenceManager.CheckLicenceFile(out expired, out expiration));
            Assert.False(expired);

            // XElement writes the date in round-trip form with no time-zone part, so License.Load
            // reads back a value equal to past.
            var past = new DateTime(2020, 1, 31);
            WriteLicence(past, null);
            Assert.False(LicenceManager.CheckLicenceFile(out expired, out expiration));
            Assert.True(expired);
            Assert.Equal(past, expiration);

            LicenceManager.RefreshLicenceState();
            Assert.False(LicenceManager.IsLicensed());
            // The expiration date stays available after a refusal.
            Assert.Equal(past, LicenceManager.ExpirationDate);

            LicenceManager.RemoveLicence();
            Assert.False(File.Exists(licenceFile));
            Assert.False(LicenceManager.IsLicensed());
        }

        [Fact]
        public void SignatureRule_AcceptsOnlyTheTextItsKeySigned_AndTheProgramStillRefusesIt()
        {
            var keys = NewKeyPair();
            var text = WriteLicence(DateTime.Now.AddYears(1), keys.Private);
            var publicKey = KeySerializer.EncodePublicKey(keys.Public);

            Assert.Empty(Validate(text, publicKey));
            // Changing the name alters the signed text, so the same key now gives one error.
            Assert.Single(Validate(text.Replace("Jane", "John"), publicKey));
            Assert.Single(Validate(text, KeySerializer.EncodePublicKey(NewKeyPair().Public)));

            bool expired;
            DateTime expiration;
            Assert.False(LicenceManager.CheckLicenceFile(out expired, out expiration));
        }

        private static System.Collections.Generic.IEnumerable<WinLep.Validation.IValidationError> Validate(string text, string publicKey)
        {
            // End is called straight on the validator Start returns, so only the signature rule is
            // added and the expiration is not checked here.
            return LicenceValidation.Signature(LicenceValidation.Start(License.Load(text)).End(), publicKey).Validate();
        }

        internal static AsymmetricCipherKeyPair NewKeyPair()
        {
            var generator = new ECKeyPairGenerator();
            // A 256-bit EC key pair from a fresh SecureRandom, made on each call.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 256));
            return generator.GenerateKeyPair();
        }

        private string WriteLicence(DateTime expiration, AsymmetricKeyParameter signingKey)
        {
            // The feature named StringTable.Get(2750) carries this machine's HardwareId value.
            var licence = new XElement("License",
                new XElement("Expiration", expiration),
                new XElement("Customer", new XElement("Name", "Jane"), new XElement("Email", "jane@example.org")),
                new XElement("ProductFeatures", new XElement("Feature", new XAttribute("name", StringTable.Get(2750)), HardwareId.Value())));
            var signature = "AAAA";
            if (signingKey != null)
            {
                var signer = SignerUtilities.GetSigner("SHA-256withECDSA");
                signer.Init(true, signingKey);
                // The compact text is signed before the Signature element is added, which matches
                // what License.Load rebuilds: it parses the indented file, removes Signature and
                // writes it without formatting.
                var data = Encoding.UTF8.GetBytes(licence.ToString(SaveOptions.DisableFormatting));
                signer.BlockUpdate(data, 0, data.Length);
                signature = Convert.ToBase64String(signer.GenerateSignature());
            }
            licence.Add(new XElement("Signature", signature));
            // The folder under the new ApplicationData does not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(licenceFile));
            File.WriteAllText(licenceFile, licence.ToString());
            return licence.ToString();
        }

        private static int ClosedPort()
        {
            // Port 0 lets the system pick a free port; stopping the listener frees it, so nothing
            // answers there unless a test starts its own listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
