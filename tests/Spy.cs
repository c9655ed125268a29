using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using dotNETSpy;
using Xunit;

namespace dotNETSpy.Tests
{
	/// <summary>
	/// Plays the recording tool's part: infests through DNAppInfestor and reads the window proxy
	/// from the window property.
	/// </summary>
	static class Spy
	{
		public static IRbtWindowProxy Infest(Form form)
		{
			Show(form);
			Assert.Equal(1, new DNAppInfestor().InfestExistingWindows());
			return Proxy(form);
		}

		public static void Show(Form form)
		{
			form.Show();
			Application.DoEvents();
		}

		public static IRbtWindowProxy Proxy(Form form)
		{
			IntPtr unknown = WIN32.GetProp(form.Handle, "RBTSPYWINPROXY");
			return unknown == IntPtr.Zero ? null : Marshal.GetObjectForIUnknown(unknown) as IRbtWindowProxy;
		}

		/// <summary>
		/// Gives the window monitor's thread time to reach the form.
		/// </summary>
		public static IRbtWindowProxy WaitForProxy(Form form)
		{
			for (int i = 0; i < 50 && Proxy(form) == null; i++)
			{
				Application.DoEvents();
				Thread.Sleep(100);
			}
			return Proxy(form);
		}
	}
}
