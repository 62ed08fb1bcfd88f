/*
 * Tests that KeySerializer reads back keys in the formats the program stores.
 */
using System;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Security;
using WinLep.KeyManagement;
using Xunit;

namespace LeptonUI.Tests
{
    public class KeySerializerTests
    {
        [Fact]
        public void DecodePublicKey_ReadsWhatEncodePublicKeyWrote()
        {
            var keys = LicenceTests.NewKeyPair();

            var decoded = KeySerializer.DecodePublicKey(KeySerializer.EncodePublicKey(keys.Public));

            Assert.Equal(keys.Public, decoded);
        }

        [Fact]
        public void DecryptPrivateKey_OpensTheKeyWithItsPasswordOnly()
        {
            var keys = LicenceTests.NewKeyPair();
            // The private key is encrypted as PKCS#8 with SHA and three-key Triple DES, a fixed
            // 16-byte salt and 1000 iterations. It is then base64 encoded, which is the text
            // DecryptPrivateKey takes.
            var encrypted = Convert.ToBase64String(PrivateKeyFactory.EncryptKey(
                PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc.Id, "secret".ToCharArray(), new byte[16], 1000, keys.Private));

            Assert.Equal(keys.Private, KeySerializer.DecryptPrivateKey(encrypted, "secret"));
            Assert.ThrowsAny<Exception>(() => KeySerializer.DecryptPrivateKey(encrypted, "other"));
        }
    }
}
