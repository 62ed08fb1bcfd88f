/*
 * Builds elliptic-curve key pairs from one BouncyCastle generator, which each factory sets up once
 * in its constructor. GenerateKeyPair can then be called any number of times, and each call wraps
 * a new pair in EcKeyPair.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;

namespace WinLep.KeyManagement
{
    internal partial class EcKeyPairFactory
    {
        private readonly IAsymmetricCipherKeyPairGenerator generator;

        public EcKeyPairFactory() : this(256)
        {
        }

        /// <summary>
        /// Strength is the key size in bits, and ECKeyPairGenerator chooses its curve from it.
        /// </summary>
        public EcKeyPairFactory(int strength, byte[] seed)
        {
            var random = SecureRandom.GetInstance("");
            random.SetSeed(seed);

            var parameters = new KeyGenerationParameters(random, strength);
            generator = new ECKeyPairGenerator();
            generator.Init(parameters);
        }

        public static EcKeyPairFactory Create()
        {
            return new EcKeyPairFactory();
        }

        public EcKeyPair GenerateKeyPair()
        {
            return new EcKeyPair(generator.GenerateKeyPair());
        }
    }
}
