namespace dotNETSpy
{
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Implementation of the Window Infestor Interface.
	/// This is responsible for infesting a window with
	/// the Robot's proxy object with information on the
	/// current dotLoading context along with the type infromation.
	/// </summary>
	[ComVisible(false)]
	public class WindowInfestor : IWindowInfestor
	{
		/// <summary>
		/// The full name of the window infestor helper type
		/// </summary>
		private const string WINDOW_INFESTOR_HELPER_TYPE = "dotNETSpy.WindowInfestorHelper";

		/// <summary>
		/// Handle of the window being infested, handed to the
		/// callback handler created in each app domain.
		/// </summary>
		private IntPtr m_hWnd = IntPtr.Zero;

		public WindowInfestor()
		{
		}

		/// <summary>
		/// Always reports true, whether or not the window qualified or was already handled.
		/// </summary>
		public bool InfestWindow(System.IntPtr hWnd)
		{
			if ( NeedInfestation ( hWnd ) == true )
			{
				Trace.Print(string.Format ( "IWindowInfestor.InfestWindow().Infesting window {0:x}", hWnd.ToInt32( ) ));
				VerifyHWndIsInDomainAndInfest ( hWnd );
			}
			else
				Trace.Print ( "Already infested \n" );
			return true;
		}

		/// <summary>
		/// Uses the same test as infestation, so only windows that could have received a proxy are
		/// cleaned up.
		/// </summary>
		public bool DisinfestWindow(IntPtr hWnd)
		{
			if ( NeedInfestation ( hWnd ) == true )
			{
				Trace.Print(
					string.Format( "Callback Window Destroying proxy for hWnd {0:x}",
					hWnd.ToInt32()));

				if ( CleanupWindowProxy ( hWnd ) == false )
				{
					Trace.Print ( "Cleanup aborted" );
				}
				else
					Trace.Print ( "IWindowInfestor.DisinfestWindow(); DisInfestWindow is done for " +
						hWnd );
			}

			return true;
		}

		/// <summary>
		/// Walks from the window up to its top-level ancestor. InfestWindow always returns true, so
		/// hWndInfested ends up holding the topmost window in the chain.
		/// </summary>
		public bool InfestWindowInParentChain ( IntPtr hWnd, ref IntPtr hWndInfested)
		{
			IntPtr parentHWnd;
			for ( parentHWnd = hWnd;
				parentHWnd != IntPtr.Zero;
				parentHWnd = WIN32.GetParent ( parentHWnd ) )
			{
				if ( InfestWindow ( parentHWnd ) )
				{
					hWndInfested = parentHWnd;
				}
			}
			return false;
		}

		public bool DisinfestWindowInParentChain( IntPtr hWnd, ref IntPtr hWndDisinfested)
		{
			IntPtr parentHWnd;
			for ( parentHWnd = hWnd;
				parentHWnd != IntPtr.Zero;
				parentHWnd = WIN32.GetParent ( parentHWnd ) )
			{
				if ( DisinfestWindow ( parentHWnd ) )
				{
					hWndDisinfested = parentHWnd;
				}
			}
			return false;
		}

		/// <summary>
		/// this method contains the logic to decide whether a window needs to be
		/// Infested or not.  This method is static and hence
		/// is not interested in the 'this' of the instance method.
		/// </summary>
		/// <param name="hWnd">
		/// The window handle on which the logic to be applied
		/// </param>
		/// <returns>
		/// true if the window handle has to be infested
		/// false otherwise
		/// </returns>
		private static bool NeedInfestation ( IntPtr hWnd )
		{
			return IsContextWindow(hWnd);
		}

		/// <summary>
		/// A window qualifies if it is a parentless non-popup (a top-level application window) or
		/// carries both caption bits, whatever its parent.
		/// </summary>
		private static bool IsContextWindow( System.IntPtr hWnd)
		{
			int style = WIN32.GetWindowLong(hWnd, WIN32.GWL_STYLE);

			return((System.IntPtr.Zero == WIN32.GetParent(hWnd)) &&
				((style & WIN32.WS_POPUP) == 0)) ||
				((style & WIN32.WS_CAPTION) == WIN32.WS_CAPTION);
		}
		
		private static bool CleanupWindowProxy ( IntPtr hWnd )
		{
			bool retVal = false;
			IntPtr rbtProxyPtr = new IntPtr ( 0 );
			try
			{
				// Taking the property off first means a second cleanup of the same window finds
				// zero and ends early with success.
				rbtProxyPtr = WIN32.RemoveProp ( hWnd, RobotConstants.RBT_SPY );
				if ( rbtProxyPtr == System.IntPtr.Zero )
				{
					retVal = true;
					return retVal;
				}

				// Drops the COM reference the property held. The count returned is only traced.
				int refCount = Marshal.Release ( rbtProxyPtr );
				if ( rbtProxyPtr == System.IntPtr.Zero )
				{
					retVal = false;
					return retVal;
				}

				Trace.Print ( "CleanupWindowProxy called. cleaning proxy for " +
					hWnd.ToString() + " ref count " + refCount
					);

				retVal = true;
				return retVal;
			}
			catch (System.Exception e)
			{
				Trace.Print ( "Exception during CleanupWindowProxy()" + e.Message );
				return false;
			}
		}

		public void VerifyHWndIsInDomainAndInfest(IntPtr hWnd)
		{
			// The domain callback reads the handle from this field, so the field is valid only
			// while enumeration runs. It is reset to zero afterwards.
			m_hWnd = hWnd;
			dotNETSpy.Helper.DomainEnumerator de = new dotNETSpy.Helper.DomainEnumerator();
			de.AppDomainFound += new dotNETSpy.Helper.DomainEnumerator.AppDomainHandler( OnAppDomainFound );
			de.Enumerate();
			m_hWnd = IntPtr.Zero;
		}
		
		private int OnAppDomainFound( object sender, EventArgs e)
		{
			AppDomain innerDomain = sender as AppDomain;
			dotNETSpy.Helper.DomainCallbackHandler callbackHandler = null;
			try
			{
				// The handler is created inside the target domain. The unwrapped value is a proxy,
				// so the property sets below cross the domain boundary.
				callbackHandler =
					innerDomain.CreateInstanceAndUnwrap(
						RobotConstants.DOTNETSPY_ASSEMBLY_DISPLAY_NAME,
						"dotNETSpy.Helper.DomainCallbackHandler" )
					as dotNETSpy.Helper.DomainCallbackHandler;

				callbackHandler.Handle = m_hWnd;
				callbackHandler.Extra = null;
				callbackHandler.Operation	=	Helper.CrossDomainOperations.INFEST_AND_SETUP_PROXY;
				// Kick-off the CrossAppDomain call
				innerDomain.DoCallBack( new CrossAppDomainDelegate( callbackHandler.DomainCallback ) );
			}
			catch ( Exception ex )
			{
				Trace.Print ( "WindowInfestor::OnAppDomainFound(): Exception " + ex.Message );
			}

			// -1 signals that the handler could not be created in this domain.
			if ( callbackHandler == null )
				return -1;
			return callbackHandler.Result;
		}
	}//class
}
