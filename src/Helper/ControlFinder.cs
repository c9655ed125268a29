using System;
using System.Collections;
using System.Windows.Forms;

namespace dotNETSpy.Helper
{
	/// <summary>class that finds the controls. </summary>
	internal class ControlFinder
	{
		// Data Members
		private IList   m_WindowsCtrlsList = new ArrayList();
		/// <summary>
		/// Handle, operation and argument are held in fields because the app domain event handler
		/// takes only sender and event args; they are overwritten on every call, so an instance
		/// must not serve two lookups at once.
		/// </summary>
		private IntPtr  m_hWnd = IntPtr.Zero;
		private object  m_Extra = null;
		/// <summary>
		/// Cleared at the start of every lookup.
		/// </summary>
		private object  m_RetObj = null;
		private CrossDomainOperations m_Oprn = CrossDomainOperations.NONE;

		//----------------------------------------------------------------------
		// Name			:	FindChildControlAt
		// Arguments 	:	hWndParent - windows handle
		//					Index - index of the child
		// Return Values:	Control
		// Description 	:	function that finds child controls
		//----------------------------------------------------------------------
		public Control FindChildControlAt(IntPtr hWndParent , int Index)
		{
			Control Ctrl = null;
			
			// FromHandle only sees controls of the calling app domain; a null here means the
			// handle belongs to another domain or to no managed control.
			Control ParentCtrl = Control.FromHandle(hWndParent);
			if(ParentCtrl != null)
			{
				if(Index < ParentCtrl.Controls.Count)
					Ctrl = ParentCtrl.Controls[Index];

				// A null from the indexer or an index past the managed collection falls back to
				// native child windows that the collection does not list.
				if(Ctrl == null)
					Ctrl = GetChildControlFromDiffList(ParentCtrl,Index);
			}
				// can happen in case of another Appdomain
			else
				Ctrl = FindChildControl(hWndParent,Index);				

			return Ctrl;
		}

		//----------------------------------------------------------------------
		// Name			:	GetChildControlFromDiffList
		// Arguments 	:	parent - parent control
		//					Index - index of the child
		// Return Values:	Control
		// Description 	:	function that gets the child control from the 
		//					windows hierarchy
		//----------------------------------------------------------------------
		public Control GetChildControlFromDiffList(Control parent, int Index)
		{
			// Handles are stored boxed as IntPtr so Contains compares them by value against the
			// handles from the native enumeration.
			IList ChildCtrlsList = new ArrayList();
			foreach(Control Ctrl in parent.Controls)
				ChildCtrlsList.Add(Ctrl.Handle);

			Control RetCtrl = null;
			// The index argument is not used by the native enumeration; it only collects direct
			// child handles.
			IList WindowsCtrlsList = FindChildInWindowsHieararchy(parent.Handle,Index);

			IList ListDiff = new ArrayList();
			foreach(object Obj in WindowsCtrlsList)
			{
				if(!ChildCtrlsList.Contains(Obj))
					ListDiff.Add(Obj);			
			}
			// Every native child is already in the managed collection, so no extra control exists
			// for this index.
			if(ListDiff.Count == 0)
				return RetCtrl;

			// Now find the control at index 

			int IndexPosition = Index - ChildCtrlsList.Count;
			// The native-only children are treated as numbered after the managed ones: with 3
			// managed children, index 4 picks the second native-only handle; a negative position
			// throws.
			if(IndexPosition < ListDiff.Count)	
				RetCtrl = FindControl((IntPtr)ListDiff[IndexPosition]);

			return RetCtrl;
		}
		//----------------------------------------------------------------------
		// Name			:	FindChildInWindowsHieararchy
		// Arguments 	:	hWndParent
		// Return Values:	IList
		// Description 	:	function that find child in windows hiearchy
		//----------------------------------------------------------------------
		public IList FindChildInWindowsHieararchy(IntPtr hWndParent, int Index)
		{
			// The list is shared with ChildProc through a field, so it is emptied before and after
			// each walk to keep runs apart.
			m_WindowsCtrlsList.Clear();

			WIN32.EnumWindowsProc childProc = new WIN32.EnumWindowsProc(ChildProc);
			// EnumChildWindows visits all descendants; the parent handle is passed as lParam so
			// ChildProc can keep only direct children.
			WIN32.EnumChildWindows(hWndParent,childProc,hWndParent); 
						
			// A copy is returned because the shared list is cleared right after.
			IntPtr[] retArray = new IntPtr[m_WindowsCtrlsList.Count];
			m_WindowsCtrlsList.CopyTo(retArray,0);
			m_WindowsCtrlsList.Clear();

			return retArray;
		}

		public Control FindControl(IntPtr hWnd)
		{
			return Int_ExecuteOperation(hWnd ,CrossDomainOperations.FIND_CONTROL,null);
		}

		//----------------------------------------------------------------------
		// Name			:	FindControlAndCreateProxy
		// Arguments 	:	hWnd -  window handle
		// Return Values:	Control
		// Description 	:	function that finds Control and creates Proxy
		//----------------------------------------------------------------------
		public Control FindControlAndCreateProxy(IntPtr hWnd)
		{
			return Int_ExecuteOperation(hWnd ,CrossDomainOperations.FIND_CONTROL_AND_CREATE_PROXY,null);
		}
		//----------------------------------------------------------------------
		// Name			:	FindChildControl
		// Arguments 	:	hWndParent -  window handle
		// Return Values:	Control
		// Description 	:	function that finds child control
		//----------------------------------------------------------------------
		public Control FindChildControl(IntPtr hWndParent, int Index)
		{
			return Int_ExecuteOperation(hWndParent ,CrossDomainOperations.FIND_CHILD,Index);
		}

		//----------------------------------------------------------------------
		// Name			:	Int_ExecuteOperation
		// Arguments 	:	hWnd
		// Return Values:	Control
		// Description 	:	function that takes cares of cross domain operations
		//----------------------------------------------------------------------
		private Control Int_ExecuteOperation(IntPtr hWnd , CrossDomainOperations Oprn , object extra)
		{
			// Stored before enumeration because OnAppDomainFound reads these fields for every
			// domain.
			m_hWnd = hWnd;
			m_Oprn = Oprn;
			m_Extra = extra;
			m_RetObj = null;
		
			DomainEnumerator DomainEnum = new DomainEnumerator();
			DomainEnum.AppDomainFound += new DomainEnumerator.AppDomainHandler(OnAppDomainFound);	
			// Enumeration stops on the first handler result of 1, so the last domain reached sets
			// m_RetObj.
			DomainEnum.Enumerate();
			
			return m_RetObj as Control;
		}
		//----------------------------------------------------------------------
		// Name			:	ChildProc
		// Arguments 	:	hWnd - windows handle
		//					lParam
		// Return Values:	bool
		// Description 	:	call back function 
		//----------------------------------------------------------------------
		
		private bool ChildProc(IntPtr hWnd, IntPtr lParam)
		{	
			Control ctrl = FindControl(hWnd);
			// Handles with no managed control in any domain, and duplicates, are skipped; each
			// check walks all app domains, so this callback is costly per window.
			if(m_WindowsCtrlsList.Contains(hWnd) || ctrl == null)
				return true;

			IntPtr parent = WIN32.GetParent(hWnd);
			// Only windows whose direct parent is the enumerated parent are kept; grandchildren
			// are dropped.
			if(parent == lParam)
				m_WindowsCtrlsList.Add(hWnd);
			return true;
		}
		//----------------------------------------------------------------------
		// Name			:	OnAppDomainFound
		// Arguments 	:	sender,e
		// Return Values:	int
		// Description 	:	event handler that helps with app domain operations
		//----------------------------------------------------------------------
		private int OnAppDomainFound(object sender , EventArgs e)
		{
			AppDomain dom = sender as AppDomain;

			DomainCallbackHandler DomainCallback = null;
			try
			{				
				// The handler is created inside the target domain and unwrapped as a proxy, so its
				// setters and getters cross the domain boundary.
				DomainCallback = dom.CreateInstanceAndUnwrap(RobotConstants.DOTNETSPY_ASSEMBLY_DISPLAY_NAME, 
															 "dotNETSpy.Helper.DomainCallbackHandler") as DomainCallbackHandler;
				DomainCallback.Handle	  = m_hWnd;
				DomainCallback.Extra	  = m_Extra;
				DomainCallback.Operation  = m_Oprn;
				
				// DoCallBack runs the handler's method inside the target domain, where
				// Control.FromHandle can see that domain's controls.
				dom.DoCallBack(new CrossAppDomainDelegate(DomainCallback.DomainCallback));
				m_RetObj = DomainCallback.Object;
			}
			catch(Exception ){}
			if(DomainCallback == null)
				return -1;
			return DomainCallback.Result;
		}
	}//end of class
}//end of namespace
