/*
 * Hooks the windows of the current process for the proxy layer and later undoes it.
 * DNAppInfestor.InfestExistingWindows enumerates the top-level windows, infests those of this
 * process and remembers one carrying the RBT_SPY property as the main window. InfestProcess then
 * starts a window monitor with the same infestor. When that main window has no WinForms control
 * behind it, InfestProcess also subclasses it with AppExitMonitor, which calls DisInfest to stop
 * the monitor once the window is destroyed.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics ;
using System.Windows.Forms;
using dotNETSpy ;


namespace dotNETSpy
{
    [ClassInterface(ClassInterfaceType.None)]
    public class DNAppInfestor : System.MarshalByRefObject, IAppInfestor
    {
        private const string REG_KEY_RATIONAL_ROBOT = "Software\\Sample Vendor\\Sample Test\\8\\Robot";
        private const string REG_KEY_USE_ASYNC_INFESTATION = "DNUseAsyncInfestation";
        
        private IWindowMonitor m_wndMonitor = null  ;
        private IWindowInfestor m_WndInfestor = null ;
        private IntPtr     m_FinalizeTrackerPtr = IntPtr.Zero ;
        private AppExitMonitor m_AppExitMonitor = null ;
        private IntPtr    m_MainWindowHandle = IntPtr.Zero ;

        public DNAppInfestor()
        {
			
        }

        public int InfestExistingWindows()
        {
            if ( m_WndInfestor == null )
            {
                m_WndInfestor = new WindowInfestor();
            }

            // Always infest all existing windows...
            int iCurrentProcessId = WIN32.GetCurrentProcessId() ;
            // The current process id travels to EnumWndProc as lParam, so it can skip windows of
            // other processes.
            WIN32.EnumWindowsProc enumwindowsproc = new WIN32.EnumWindowsProc( EnumWndProc );
            WIN32.EnumWindows( enumwindowsproc, new IntPtr( iCurrentProcessId ) );
    
            return 1;
        }

        /// <summary>
        /// Passes m_WndInfestor, which stays null until InfestExistingWindows has run, so that call
        /// should come first. Returns 1 whenever no exception occurs, even if StartMonitor fails,
        /// and 0 on an exception.
        /// </summary>
        public int InfestProcess()
        {
            try
            {
                if ( m_wndMonitor == null )
                {
                    m_wndMonitor = new WindowMonitor();
                }

                if ( m_wndMonitor.StartMonitor( m_WndInfestor ) )
                {
                    IntPtr HWND = ( m_MainWindowHandle == IntPtr.Zero ? Process.GetCurrentProcess().MainWindowHandle : m_MainWindowHandle ) ;
                    // The exit monitor is attached only to a main window that no WinForms Control
                    // wraps.
                    if( Control.FromHandle( HWND ) == null )
                    {
                        m_AppExitMonitor = new AppExitMonitor( HWND , this ) ;
                        Trace.Print( String.Format("MainWindowHandle for the process is {0:x}. ApplicationExitMonitor is also setup", HWND.ToInt32()) )  ;
                    }
                }
                return 1;
            }
            catch( Exception e )
            {
                Trace.Print(  "Exception in CreateWindowMonitorForDomain(): " + e.Message );
            }
            return 0;
        }

        public int DisInfest()
        {
            Trace.Print( "DNAppInfestor::DisInfest() DIS-INFESTING WINDOWS AND PROCESS" ) ;
            bool bRetVal = false ;
            // The monitor is dropped even when it was not running, so a later InfestProcess starts
            // a new one. Returns 1 only when StopMonitor reports success.
            if ( m_wndMonitor != null && m_wndMonitor.IsMonitoring() )
                bRetVal = m_wndMonitor.StopMonitor() ;
            m_wndMonitor = null ;

            return (bRetVal == true )? 1 : 0 ;
        }
	
        /// <summary>
        /// Returns true for every window so enumeration continues; an exception from one window is
        /// logged and does not stop the rest.
        /// </summary>
        private bool EnumWndProc( IntPtr hWnd, IntPtr lParam )
        {
            int iProcessId = 0 ;
            WIN32.GetWindowThreadProcessId( hWnd, ref iProcessId );
            if ( iProcessId != lParam.ToInt32() )
                return true ;

            Trace.Print( "EnumWndProc():Hwnd to be infested is " 
                + String.Format("{0:x}" , hWnd )+" " );

            try
            {
                m_WndInfestor.InfestWindow( hWnd );
                if ( WIN32.GetProp( hWnd , RobotConstants.RBT_SPY ) != IntPtr.Zero ) 
                    m_MainWindowHandle = hWnd ; 
            }
            catch( Exception e2 )
            {
                Trace.Print("AppInfestor::EnumWndProc(): " +e2.Message ) ;
            }
            return true ;
        }
    }

    public class AppExitMonitor : NativeWindow
    {
        private const int WM_NCDESTROY = 0x0082 ;
        private IAppInfestor m_AppInfestor = null ;

        public AppExitMonitor( IntPtr hWnd , IAppInfestor infestor )
        {
            base.AssignHandle( hWnd ) ;
            m_AppInfestor = infestor ;
        }

        protected override void WndProc( ref Message m )
        {
            // The message is passed on first. WM_NCDESTROY is the last message a window receives,
            // so DisInfest runs as the window goes away and ReleaseHandle then detaches this
            // subclass.
            base.WndProc( ref m );

            if (  m.Msg == WM_NCDESTROY )
            {
                if ( m_AppInfestor != null )
                    m_AppInfestor.DisInfest() ;

                ReleaseHandle() ;
            }
        }
    }
}
