// Stand-in for mscoree's CorRuntimeHost, the CLR host's COM class, which exists only on Windows.
// It enumerates the process's default AppDomain, reached as the runtime allows.
namespace mscoree
{
	using System;
	using System.Collections;
	using System.Reflection;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Enumerates the AppDomains of the process through an opaque enumeration handle.
	/// </summary>
	public class CorRuntimeHost
	{
		/// <summary>
		/// Opens an enumeration of the default AppDomain; the handle must be closed with CloseEnum.
		/// </summary>
		public void EnumDomains(out IntPtr hEnum)
		{
			// Mono keeps the default (root) domain behind a private static; elsewhere the current
			// domain is the only one the runtime shows.
			MethodInfo root = typeof(AppDomain).GetMethod("getRootDomain", BindingFlags.NonPublic | BindingFlags.Static);
			AppDomain domain = (root != null) ? (AppDomain)root.Invoke(null, null) : AppDomain.CurrentDomain;
			hEnum = GCHandle.ToIntPtr(GCHandle.Alloc(new object[] { domain }.GetEnumerator()));
		}

		/// <summary>
		/// Gives each domain in turn, then null.
		/// </summary>
		public void NextDomain(IntPtr hEnum, out object appDomain)
		{
			IEnumerator domains = (IEnumerator)GCHandle.FromIntPtr(hEnum).Target;
			appDomain = domains.MoveNext() ? domains.Current : null;
		}

		public void CloseEnum(IntPtr hEnum)
		{
			GCHandle.FromIntPtr(hEnum).Free();
		}
	}
}
