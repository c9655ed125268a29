/*
 * Checks that Trace.Print writes to the trace listeners only while its registry value is 1. The
 * key and value names are read from Trace's private constants, and its private cached setting is
 * reset around each print so that the value is read again.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace dotNETSpy.Tests
{
	public class TraceTests
	{
		const string VALUE_FIELD = "REG_STRING_ENABLE_DEBUG";

		/// <summary>
		/// Prints once with the registry value set as given, read afresh as by a new process.
		/// </summary>
		static string PrintWith(int enabled, string key, string value)
		{
			// CreateSubKey opens the key, creating it first if it does not already exist.
			using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(key))
				subKey.SetValue(value, enabled);
			FieldInfo cached = typeof(Trace).GetField("m_nDebugEnabled", BindingFlags.NonPublic | BindingFlags.Static);
			// Setting the cached field to -1 makes the next Print read the registry rather than
			// keep an earlier result.
			cached.SetValue(null, -1);
			StringWriter output = new StringWriter();
			System.Diagnostics.TextWriterTraceListener listener = new System.Diagnostics.TextWriterTraceListener(output);
			System.Diagnostics.Trace.Listeners.Add(listener);
			try
			{
				Trace.Print("traced");
				listener.Flush();
				return output.ToString();
			}
			finally
			{
				// Removes the listener, deletes the value and clears the cache again, so later
				// tests neither write into this listener nor inherit this setting.
				System.Diagnostics.Trace.Listeners.Remove(listener);
				using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(key))
					subKey.DeleteValue(value);
				cached.SetValue(null, -1);
			}
		}

		[Fact]
		public void TraceWritesOnlyWhileTheRegistryValueIsOne()
		{
			// Single throws unless Trace has exactly one private constant named for the value and
			// exactly one other private constant, the key.
			FieldInfo[] names = typeof(Trace).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.IsLiteral).ToArray();
			string value = (string)names.Single(f => f.Name == VALUE_FIELD).GetValue(null);
			string key = (string)names.Single(f => f.Name != VALUE_FIELD).GetValue(null);
			Assert.Contains("traced", PrintWith(1, key, value));
			// Any value other than 1, here 2, turns tracing off, so the listener captures nothing.
			Assert.Equal("", PrintWith(2, key, value));
		}
	}
}
