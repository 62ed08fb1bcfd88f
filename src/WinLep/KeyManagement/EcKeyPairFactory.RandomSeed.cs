/*
 * Seeds a factory of the given strength with 32 bytes from SecureRandom.GenerateSeed.
 */
using Org.BouncyCastle.Security;

namespace WinLep.KeyManagement
{
    internal partial class EcKeyPairFactory
    {
        public EcKeyPairFactory(int strength) : this(strength, new SecureRandom().GenerateSeed(32))
        {
        }
    }
}
