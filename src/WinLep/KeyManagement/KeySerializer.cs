/*
 * Converts key halves to and from Base64 strings: private keys as password-encrypted PKCS#8 blobs,
 * public keys as DER-encoded SubjectPublicKeyInfo. Each Encrypt or Encode method pairs with the
 * Decrypt or Decode method that reverses it.
 */
using System;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace WinLep.KeyManagement
{
    internal static class KeySerializer
    {
        private static readonly string EncryptionAlgorithm = PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc.Id;

        private const int IterationCount = 100000;

        public static string EncryptPrivateKey(AsymmetricKeyParameter privateKey, string password)
        {
            // Each call draws a fresh random 16-byte salt, so encrypting the same key twice with
            // one password gives two different strings.
            var salt = new byte[16];
            var random = SecureRandom.GetInstance("");
            random.SetSeed(SecureRandom.GetSeed(16));
            random.NextBytes(salt);

            return Convert.ToBase64String(PrivateKeyFactory.EncryptKey(EncryptionAlgorithm, password.ToCharArray(), salt, IterationCount, privateKey));
        }

        public static AsymmetricKeyParameter DecryptPrivateKey(string encryptedKey, string password)
        {
            // The salt, iteration count and algorithm are read from the encoded blob, so
            // IterationCount or EncryptionAlgorithm can change without breaking keys that are
            // already stored.
            return PrivateKeyFactory.DecryptKey(password.ToCharArray(), Convert.FromBase64String(encryptedKey));
        }

        public static string EncodePublicKey(AsymmetricKeyParameter publicKey)
        {
            return Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey).ToAsn1Object().GetDerEncoded());
        }

        public static AsymmetricKeyParameter DecodePublicKey(string encodedKey)
        {
            return PublicKeyFactory.CreateKey(Convert.FromBase64String(encodedKey));
        }
    }
}
