using System;
using System.Drawing;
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
		/// The control's proxy, once a call by its handle has chosen one.
		/// </summary>
		public static object ProxyOf(Control control)
		{
			IntPtr unknown = WIN32.GetProp(control.Handle, "PROXY");
			return unknown == IntPtr.Zero ? null : Marshal.GetObjectForIUnknown(unknown);
		}

		/// <summary>
		/// Calls with a zero-filled RecogInfo block and reads it back field by field, as Mono
		/// cannot marshal its BSTR fields back with PtrToStructure.
		/// </summary>
		public static RecogInfo Recog(Func<IntPtr, int> call, out int result)
		{
			int size = Marshal.SizeOf(typeof(RecogInfo));
			IntPtr block = Marshal.AllocCoTaskMem(size);
			try
			{
				Marshal.Copy(new byte[size], 0, block, size);
				result = call(block);
				return new RecogInfo(Marshal.ReadInt32(block), Bstr(block, "Name"), Marshal.ReadInt32(block, Offset("Index")),
					Bstr(block, "RobotType"), Bstr(block, "RealType"), Bstr(block, "Text"));
			}
			finally
			{
				Marshal.FreeCoTaskMem(block);
			}
		}

		static int Offset(string field)
		{
			return (int)Marshal.OffsetOf(typeof(RecogInfo), field);
		}

		static string Bstr(IntPtr block, string field)
		{
			IntPtr bstr = Marshal.ReadIntPtr(block, Offset(field));
			return bstr == IntPtr.Zero ? null : Marshal.PtrToStringBSTR(bstr);
		}

		/// <summary>
		/// The first control of the type named under the parent, depth first.
		/// </summary>
		public static Control Find(Control parent, string typeName)
		{
			foreach (Control child in parent.Controls)
			{
				Control found = child.GetType().FullName == typeName ? child : Find(child, typeName);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The screen point at the centre of a rectangle in the control's client coordinates.
		/// </summary>
		public static Point Center(Control control, Rectangle client)
		{
			return control.PointToScreen(new Point(client.X + client.Width / 2, client.Y + client.Height / 2));
		}

		public static MouseInfo Mouse(int action, Point start, Point end)
		{
			return new MouseInfo { mouseAction = action, xStart = start.X, yStart = start.Y, xEnd = end.X, yEnd = end.Y };
		}

		/// <summary>
		/// Records a plain click at the point on the control.
		/// </summary>
		public static string Record(IRbtWindowProxy proxy, Control control, Point pt, out int action)
		{
			return proxy.GetActionData(Mouse(0, pt, pt), control.Handle, out action);
		}

		/// <summary>
		/// The playback point of a recorded action, in the control's client coordinates.
		/// </summary>
		public static Point Playback(IRbtWindowProxy proxy, Control control, string recorded, int action)
		{
			int xStart, yStart, xEnd, yEnd;
			Assert.Equal(1, proxy.GetControlPlaybackPoints(control.Handle, recorded, action, out xStart, out yStart, out xEnd, out yEnd));
			return control.PointToClient(new Point(xStart, yStart));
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
