/*
 * Sends trace messages to the debugger output only when a per-user registry value turns it on,
 * reading that value on the first Print call and caching it for the rest of the process.
 */
namespace dotNETSpy
{
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;

   /// <summary>
   /// Writes debug trace messages when debugging is enabled in the registry
   /// </summary>
	[ ComVisible ( false ) ]
	public class Trace
	{
		/// <summary>
		/// Starts at -1 so the registry is read only once, and later changes to the value are not
		/// seen.
		/// </summary>
		static int m_nDebugEnabled = -1;
		private const string REG_KEY_RATIONAL_TEST = @"Software\Rational Software\Rational Test\8\Debug";
		private const string REG_STRING_ENABLE_DEBUG = "Enable.NETDebug";
      
		public static void Print ( string msg )
		{
			if ( m_nDebugEnabled == -1 )
			{
				m_nDebugEnabled = IsDebugEnabled ( );
			}
			// Only 1 turns tracing on; a missing key or value gives 0.
			if ( m_nDebugEnabled == 1 )
			{
				System.Diagnostics.Trace.WriteLine ( msg );
			}
		}

		internal static int IsDebugEnabled ( )
		{
			int nDebugEnabled = 0;
			Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser;
			Microsoft.Win32.RegistryKey subKey = reg.OpenSubKey ( REG_KEY_RATIONAL_TEST );
			if ( subKey != null )
			{
				object val = subKey.GetValue ( REG_STRING_ENABLE_DEBUG );
				if ( val != null )
				{
					nDebugEnabled = Convert.ToInt32 ( val );
				}

				subKey.Close ( );
			}
			reg.Close ( );
			return nDebugEnabled;
		}
	}//class
}
