namespace dotNETSpy
{
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	/// <summary>
	/// Monitoring class takes care of installing the WinEvent
	/// hook for monitoring object create and destroy events to
	/// idnetify a .NET window - determines whether the windows
	/// are .NET windows or non-.NET windows, decides whether to
	/// Infest or not, etc.
	/// </summary>
	[ComVisible(false)]
	public class WindowMonitor : MarshalByRefObject , IWindowMonitor
	{
		/// <summary>
		/// Instance of the class that implements the IWindowInfestor interface
		/// Infestor takes care of marking windows for the monitor.
		/// </summary>
		private IWindowInfestor m_wndInfestor = null;
		/// <summary>
		/// a status variable to take care that monitoring
		/// already happening.
		/// </summary>
		private bool m_bMonitoring = false;
		/// <summary>
		/// an instance of the WinEventHook class which takes care
		/// of handling the win event infrastructure.
		/// </summary>
		protected WinEventHook m_EventHook = null;
		/// <summary>
		/// A delegate that is passed to the WinEventHook class
		/// on Windows NT platforms for monitoring create and destroy events
		/// </summary>
		protected WinEventHook.WinEventProc m_WinEventProc = null;

		/// <summary>
		/// Delegates that are passed to the Helper class on Win9X platforms
		/// for monitoring create and destroy events
		/// </summary>
		private HELPER.WindowCreateCallBack m_delCreate;
		private HELPER.WindowDestroyCallBack m_delDestroy;

		public WindowMonitor()
		{
		}

		/// <summary>
		/// Implementation of IWindowMonitor::StartMonitor method
		/// Takes a started reference pointer to the window Infestor class
		/// that contains the logic to decide whether a given window needs
		/// to be Infested or not and infests it when the window is created.
		/// </summary>
		/// <param name="wndInfestor"></param>
		/// <returns></returns>
		public bool StartMonitor(IWindowInfestor wndInfestor)
		{
			// Stops a monitor that is still running, then clears references left from an earlier
			// run before new ones are set.
			StopMonitor();
			Cleanup();
			Application.ApplicationExit += new System.EventHandler(OnApplicationExit);
			Trace.Print("StartMonitor( ):Application Exit listener is setup");
			bool bSuccess = false;
            	
			PlatformID platformID = System.Environment.OSVersion.Platform;

			if ( platformID == PlatformID.Win32NT )
			{
				Trace.Print("StartMonitor(): Win32NT... Setting up the monitor.");
				Trace.Print("StartMonitor( ):Setting the WinEvent Hook");
				m_EventHook = new WinEventHook( );
				// The delegate is kept in a field so the garbage collector cannot reclaim it while
				// the native hook still calls through it.
				m_WinEventProc = new WinEventHook.WinEventProc( WinEventProcHandler );
				// The hook is limited to events from this process. 0 means all of its threads.
				bSuccess = m_EventHook.InstallHook( WIN32.GetCurrentProcessId(), 0, m_WinEventProc );
			}
			else
			{
				Trace.Print("StartMonitor(): Win32Windows... Setting up the monitor.");
				// setup the 2 delegates for this class first
				m_delCreate = new HELPER.WindowCreateCallBack ( WindowCreateCallBackHandler );
				m_delDestroy = new HELPER.WindowDestroyCallBack ( WindowDestroyCallBackHandler );
				Trace.Print ( "WindowMonitor::StartMonitor( ) Created Delegate objects" );
				// pass these delegates to the helper
				bSuccess = HELPER.StartMonitor( m_delCreate,
					m_delDestroy ) >= 0;
			}
			if ( bSuccess )
			{
				// The infestor is stored only on success. Until then InfestWindow and
				// DisinfestWindow see null and do nothing.
				m_wndInfestor = wndInfestor;
				m_bMonitoring = true;
				Trace.Print("StartMonitor( ): Successfully setup the window monitor!");
			}
			return(bSuccess);
		}

		/// <summary>
		/// Implementation of the IWindowMonitor::StopMonitor method.
		/// Unregister with Win event system and stop handling win events.   
		/// </summary>
		/// <returns>
		/// true if monitoring was stopped successfully
		/// false otherwise.
		/// </returns>
		public bool StopMonitor( )
		{
			if ( false == m_bMonitoring )
			{
				Trace.Print("WindowMonitor::StopMonitor(). Monitor is already stopped");
				return true;
			}

			bool ret = false;
            
			PlatformID platformID = System.Environment.OSVersion.Platform;

			// Picks the same branch StartMonitor used. Only Win32NT used the WinEvent hook.
			if ( platformID != PlatformID.Win32NT )
			{
				// Win9X and other non-NT platforms: the THelper branch
				Trace.Print("StopMonitor(): Win32Windows Platform. Calling StopMonitor on Helper class");
				ret = HELPER.StopMonitor() >= 0;
			}
			else
			{
				if ( m_EventHook != null )
				{
					if ( (ret = m_EventHook.UninstallHook()) == true )
					{
						Trace.Print("StopMonitor(): WinEvent Hook uninstalled successfully");
					}
				}
			}
			Cleanup ( );
			// Removal works with a fresh delegate because delegates compare equal by target and
			// method.
			Application.ApplicationExit -= 
				new System.EventHandler(OnApplicationExit);

			// Cleared even when uninstalling failed, so a later StopMonitor returns early with
			// true.
			m_bMonitoring = false;
			return(ret);	
		}

		public bool IsMonitoring( )
		{
			return(m_bMonitoring);
		}

		/// <summary>
		/// The win event callback handler.
		/// This will be called with all the win events that happen
		/// We are interested in get the hWnd for this instance
		/// and take care of opening up the proxies, scripting object
		/// etc etc.
		/// </summary>
		/// <param name="hWinEventHook">
		/// The WinEventHook on which the WinEvent was triggered
		/// </param>
		/// <param name="ev">which win event was triggered</param>
		/// <param name="hWnd">hwnd which generated the win evnet</param>
		/// <param name="idObject">
		/// Any Ix4 type child id object that would have resulted from this event
		/// </param>
		/// <param name="idChild">
		/// IA Inter face type child of the element that triggered the event.
		/// </param>
		/// <param name="dwEventThread"></param>
		/// <param name="dwmsEventTime">event time </param>
		private void WinEventProcHandler ( IntPtr hWinEventHook, int ev, IntPtr hWnd, int idObject, int idChild, int dwEventThread, int dwmsEventTime )
		{
			if(idObject != WinEventHook.OBJID_WINDOW) 
			{
				// We ignore any child objects other than the client area
				// and we only care about the window.
                if ((uint)idObject != WinEventHook.OBJID_CLIENT)
                    return;
			}
            // The style is read before the switch. On destroy the window may already be gone,
            // which makes the style 0, and then no disinfest call is made.
            int style = WIN32.GetWindowLong(hWnd, WIN32.GWL_STYLE);

			switch ( ev )
			{
				case WinEventHook.EVENT_OBJECT_CREATE:
                    // Any single caption bit is enough here. NeedInfestation applies the stricter
                    // test afterwards.
                    if (( style & (WIN32.WS_CAPTION) ) != 0)
					{
						InfestWindow(hWnd);
					}
					break;

				case WinEventHook.EVENT_OBJECT_DESTROY:
                    if ((style & (WIN32.WS_CAPTION)) != 0)
					{
						DisinfestWindow(hWnd);
					}
					break;

				default:
					return; // we're not interested in any other event
			}//switch
		}// WinEventProcHandler()

		/// <summary>
		/// Stops monitoring when the application exits, so the hook and the native callbacks are
		/// released while this object is still alive.
		/// </summary>
		private void OnApplicationExit(Object sender, EventArgs e)
		{
			Trace.Print("WindowMonitor::OnApplicationExit( ) Stopping monitor...");
			StopMonitor();
		}

		private bool Cleanup()
		{
			m_wndInfestor = null;
			m_WinEventProc = null;
			m_EventHook = null; 

			m_delCreate = null;
			m_delDestroy = null;

			return(true);
		}
		private bool InfestWindow( IntPtr hWnd)
		{
			Trace.Print("WindowMonitor::InfestWindow() : " + hWnd + "\n");
			// Returns false when no infestor is set, for example before StartMonitor has succeeded
			// or after StopMonitor.
			return ( ( m_wndInfestor != null ) && ( m_wndInfestor.InfestWindow(hWnd) ) );
		}

		private bool DisinfestWindow(IntPtr hWnd)
		{
			return ( ( m_wndInfestor != null ) && ( m_wndInfestor.DisinfestWindow(hWnd) ) );
		}

		protected bool WindowCreateCallBackHandler( IntPtr hWnd)
		{
			return InfestWindow( hWnd );
		}
		protected bool WindowDestroyCallBackHandler( IntPtr hWnd)
		{
			return DisinfestWindow( hWnd );
		}
	}

    /// <summary>
    /// Entry points of the native THelper library, used on Win32Windows platforms in place of the
    /// WinEvent hook.
    /// </summary>
    [ComVisible(false)]
	internal class HELPER
    {
        

        /*
		monitor callback callbacks
        */
        [ComVisible(false)]
        public delegate bool WindowCreateCallBack(IntPtr hWnd);
        /// <summary>
        /// Native code calls these delegate types for every created or destroyed window. The
        /// instances passed in must stay referenced until StopMonitor.
        /// </summary>
        [ComVisible(false)]
        public delegate bool WindowDestroyCallBack(IntPtr hWnd);

        [DllImport("THelper")]
        public static extern int StartMonitor( [ MarshalAs ( UnmanagedType.FunctionPtr ) ] WindowCreateCallBack wcbCreate,
            [ MarshalAs ( UnmanagedType.FunctionPtr ) ] WindowDestroyCallBack wcbDestroy);

        [DllImport("THelper")]
        public static extern int StopMonitor();
    }
	
}//namespace
