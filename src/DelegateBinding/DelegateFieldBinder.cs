/*
 * Fills each public field of a type, found by token, with a delegate to a method found from that
 * field's own metadata token.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;

namespace DelegateBinding
{
	internal class DelegateFieldBinder
	{
		internal static Module ManifestModule;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static DelegateFieldBinder()
		{
			DelegateFieldBinder.ManifestModule = typeof(DelegateFieldBinder).Assembly.ManifestModule;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DelegateFieldBinder()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BindDelegateFields(int typemdt)
		{
			Type delegateType = DelegateFieldBinder.ManifestModule.ResolveType(33554432 + typemdt);
			foreach (FieldInfo fieldInfo in delegateType.GetFields())
			{
				MethodInfo methodInfo = (MethodInfo)DelegateFieldBinder.ManifestModule.ResolveMethod(fieldInfo.MetadataToken + 100663296);
				// The fields' own type is the delegate type, so each resolved method must match
				// its signature; the null target means the fields must be static.
				fieldInfo.SetValue(null, Delegate.CreateDelegate(delegateType, methodInfo));
			}
		}

		internal delegate void ObjectCallback(object o);
	}
}
