/*
 * Holds a generated elliptic-curve key pair and turns each half into a string by passing it to
 * KeySerializer.
 */
using Org.BouncyCastle.Crypto;

namespace WinLep.KeyManagement
{
    internal class EcKeyPair
    {
        private readonly AsymmetricCipherKeyPair keyPair;

        internal EcKeyPair(AsymmetricCipherKeyPair keyPair)
        {
            this.keyPair = keyPair;
        }

        /// <summary>
        /// The result is encrypted with the password and Base64-encoded;
        /// KeySerializer.DecryptPrivateKey reverses it with the same password.
        /// </summary>
        public string EncryptPrivateKey(string password)
        {
            return KeySerializer.EncryptPrivateKey(keyPair.Private, password);
        }

        public string EncodePublicKey()
        {
            return KeySerializer.EncodePublicKey(keyPair.Public);
        }
    }
}
