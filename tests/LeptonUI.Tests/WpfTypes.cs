using System;
using System.Reflection;
using System.Reflection.Emit;

namespace LeptonUI.Tests
{
    /// <summary>
    /// Mono has no WPF. MyImage keeps a BitmapImage in a static field, so loading it needs that type
    /// to exist; this hands Mono an empty PresentationCore holding only the type's name. No WPF
    /// code runs through it.
    /// </summary>
    internal static class WpfTypes
    {
        public static void Provide()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                if (!e.Name.StartsWith("PresentationCore,", StringComparison.Ordinal))
                {
                    return null;
                }

                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
                assembly.DefineDynamicModule("PresentationCore")
                    .DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public).CreateType();
                return assembly;
            };
        }
    }
}
