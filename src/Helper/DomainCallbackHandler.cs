using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

namespace dotNETSpy.Helper
{
	/////////////////////////////////////////////////////////////////////////////
	//
	// This class is instantiated in the app domain , and receives callbacks
	// for various operations
	/////////////////////////////////////////////////////////////////////////////
	internal class DomainCallbackHandler : MarshalByRefObject
	{		
		// Data Members
		IntPtr					m_hWnd			= IntPtr.Zero;
		/// <summary>
		/// All state is set by the caller through the proxy before DomainCallback runs and read
		/// back afterwards.
		/// </summary>
		CrossDomainOperations	m_Opr			= CrossDomainOperations.NONE;
		object					m_Extra			= null;
		object					m_RetObj		= null;
		Hashtable				m_table			= new Hashtable();
		/// <summary>
		/// Stays -1 when the handle is not a control of this domain, which lets the enumerator move
		/// on to the next domain.
		/// </summary>
		int						m_Ret			= -1;

		public DomainCallbackHandler()
		{
		}

		public IntPtr Handle
		{
			set{m_hWnd = value;}
		}
		
		public object Object
		{
			get{return m_RetObj;}
		}

		public object Extra
		{
			set{m_Extra = value;}
		}
		
		public CrossDomainOperations Operation
		{
			set{m_Opr = value;}
		}

		public int Result
		{
			get{return m_Ret;}
		}

		// NOTE - When a cross app domain call is made, all the parameters passed 
		//		  must be MarshalByRef or Serializable. So no managed code can be passed
		// 		  The IntPtr is a wrapper object and hence passable	

		//----------------------------------------------------------------------
		// Name			:	DomainCallback
		// Arguments 	:	Void
		// Return Values:	void
		// Description 	:	Callback function for the app domains
		//----------------------------------------------------------------------
		public void DomainCallback()
		{
			// A null means the window is not in this domain; Result stays -1 and Object keeps its
			// previous value.
			Control ctrl = Control.FromHandle(m_hWnd);
			if(ctrl == null)
				return;

			m_RetObj			= ctrl;
			// Setting 1 here makes the enumerator stop at this domain for every operation, unless
			// a later case resets it to -1.
			m_Ret				= 1;
			
			switch(m_Opr)
			{
				case CrossDomainOperations.FIND_CHILD:
					m_RetObj = FindChild(ctrl);
					break;

				case CrossDomainOperations.FIND_CONTROL_AND_CREATE_PROXY:					
					CreateProxy(ctrl);
					break;

				case CrossDomainOperations.INFEST_AND_SETUP_PROXY:
					// Only this operation can report failure after the window was found in this
					// domain.
					m_Ret			= InfestWindowInDomain(m_hWnd)?1:-1;
					break;

				// FIND_PARENT and unknown operations return the control for the handle itself.
				case CrossDomainOperations.FIND_PARENT:
				default:
					break;
			}
		}
		//----------------------------------------------------------------------
		// Name			:	CreateProxy
		// Arguments 	:	Ctrl
		// Return Values:	void
		// Description 	:	Callback function for the app domains 
		//					that creates proxy
		//----------------------------------------------------------------------
		private void CreateProxy(Control Ctrl)
		{	
			// The window property marks a control that already has a proxy, so a proxy is created
			// at most once per window.
			IntPtr ptr = WIN32.GetProp(Ctrl.Handle,RobotConstants.CTRL_PROXY_ATTRIBUTE);			
			if(ptr == IntPtr.Zero)
			{
				// must create proxy
				ProxyMgr prxMgr = new ProxyMgr();
				prxMgr.InitializeProxy(Ctrl);
			}					
			
			m_Ret = 1;
		}
		//----------------------------------------------------------------------
		// Name			:	FindChild
		// Arguments 	:	Parent
		// Return Values:	Control
		// Description 	:	Callback function for the app domains 
		//					that finds child in a domain
		//----------------------------------------------------------------------
		private Control FindChild(Control Parent)
		{
			Control ctrl = null;
			Control.ControlCollection ctrlCollection = Parent.Controls;
			// The index travels as an object across the domain boundary and is converted back
			// here; a null converts to 0.
			int     Index    = Convert.ToInt32(m_Extra);

			if(Index < ctrlCollection.Count)
			{
				ctrl = ctrlCollection[Index];
			}
			if(ctrl == null)
			{
				ControlFinder Finder = new ControlFinder();
				// Runs inside the target domain, so the fallback FindControl calls start their
				// domain walk from here.
				ctrl = Finder.GetChildControlFromDiffList(Parent,Index);
			}
			if(ctrl == null)
				m_Ret = -1;

			return ctrl;
		}

		//----------------------------------------------------------------------
		// Name			:	InfestWindowInDomain
		// Arguments 	:	hWnd
		// Return Values:	bool
		// Description 	:	Callback function for the app domains 
		//					that infests Window in domain
		//----------------------------------------------------------------------
		private bool InfestWindowInDomain(IntPtr hWnd)
		{
			Control ctrl = null;
			if((ctrl = Control.FromHandle(hWnd)) == null)
			{				
				Trace.Print("DomainCallbackHandler::InfestWindowInDomain(): Window " + hWnd + " does not belong to the domain " + AppDomain.CurrentDomain.FriendlyName);
				return false;
			}

			// The hidden parking window that Windows Forms uses to hold controls is never given a
			// proxy.
			if(ctrl.Text.ToLower() == "windowsformsparkingwindow")
			{
				Trace.Print("DomainCallbackHandler::InfestWindowInDomain():Ctrl name is :" + ctrl.Name + " Text is:" + ctrl.Text);
				return false;
			}

			try
			{
				IntPtr ptr;				
				// A non-zero property means a proxy is already stored on this window; setting it
				// again would add another COM reference.
				if(WIN32.GetProp(hWnd,RobotConstants.RBT_SPY) != IntPtr.Zero)
				{
					Trace.Print("\r\n DomainCallbackHandler::InfestWindowInDomain( ).Window " + hWnd + " is already infested");
					return true;
				}

				IRbtWindowProxy IRbtWndProxy = new RbtWindowProxy(hWnd);
				if(IRbtWndProxy == null)
				{
					Trace.Print("DomainCallbackHandler::InfestWindowInDomain( ): Failed to create IRbtWindowProxy");
					return false;
				}
				Trace.Print("DomainCallbackHandler::InfestWindowInDomain( ):RbtWindowProxy created...");

				// GetIUnknownForObject adds a reference that is kept while the pointer is stored
				// on the window.
				ptr = Marshal.GetIUnknownForObject(IRbtWndProxy);
				
				WIN32.SetProp(hWnd,RobotConstants.RBT_SPY,ptr);				

				Trace.Print("\r\n DomainCallbackHandler::InfestWindowInDomain( ). proxy set ");
				return true;
			}
			catch(Exception e)
			{
				Trace.Print("Exception in DomainCallbackHandler::InfestWindowInDomain(): " + e.Message);
			}
			return false;
		}
	}
}
