// Stand-in for the obfuscator's start-up runtime that the shipped build carried: its work was the
// obfuscator's own, so it does nothing here.
namespace LeptonUI.Runtime
{
    internal static class Bootstrap
    {
        internal static void Initialize()
        {
        }
    }
}
