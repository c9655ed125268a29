namespace dotNETSpy
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Windows.Forms;
	using dotNETSpy.Helper;
    using dotNETSpy.Proxy;
	
	/// <summary>
	/// This is the main interface exposed by the RobotProxies library. This instance needs to be
	/// created for every infested process. This interface offeres all the APIs that will be required
	/// by the automation recorder to obtain information about the control and its properties and invoke
	/// actions on any control in the infested process. 
	/// An object of this kind gets infested into every process and the client tool calls into this object
	/// to implement its record/playback functionality.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public partial class RbtWindowProxy : IRbtWindowProxy
	{
		/// <summary>
		/// Window this proxy was created for. Point lookups and GetContextFormName resolve against
		/// this handle, not the handles passed to other methods.
		/// </summary>
		private IntPtr m_hWnd = IntPtr.Zero;
        /// <summary>
        /// Created in the constructor and lazily again on first use. Instance calls go through this
        /// field, while proxy lookups use the static ProxyMgr.GetProxy.
        /// </summary>
        private ProxyMgr m_ProxyMgr = null;
		/// <summary>
		/// Copied into each BaseProxy that GetControlFromHandle resolves. It holds Point.Empty
		/// until SetMousePosition sets it.
		/// </summary>
		private Point m_CurPt = Point.Empty;

		/// <summary>
		/// Creates the proxy for the given infested window.
		/// </summary>
		public RbtWindowProxy(IntPtr hWnd)
		{
			m_hWnd = hWnd;
            m_ProxyMgr = new ProxyMgr();
		}

		/// <summary>
		/// Creates an instance of the RbtWindowProxy for an infested window.
		/// </summary>
		/// <param name="hWnd">The window handle of the infested window.</param>
		/// <returns>A WindowProxy instance.</returns>
		public static RbtWindowProxy CreateWindowProxy(IntPtr hWnd)
		{
			// A constructor call never yields null, so the check below always passes and the trace
			// line is never reached.
			RbtWindowProxy proxy = new RbtWindowProxy(hWnd);

			if (proxy != null)
			{
				return proxy;
			}

			Trace.Print("CreateWindowProxy : proxy is null");
			return null;
		}

        /// <summary>
        /// Gets the name of the form to which the context belongs, for the current infested window.
        /// This information is later used to distinguish between two forms with the same caption.
        /// For other controls this method will return a null.
        /// </summary>
        /// <returns>The name of the Form.</returns>
        public string GetContextFormName()
        {
            // Control.FromHandle only finds controls created in the calling AppDomain. It returns
            // null for native windows and for controls owned by another domain.
            Control ctrl = Control.FromHandle(m_hWnd);
            string strFormName = null;
            
            if (ctrl != null)
            {                
                Form form = ctrl as Form;
                if (form != null)
                {
                    // Form.Name is the designer name, not the caption, which is why two forms with
                    // the same caption can be told apart.
                    strFormName = form.Name;
                }
            }

            return strFormName;
        }

        /// <summary>
        /// Sets the mouse point that GetControlFromHandle copies into the control's proxy.
        /// </summary>
        /// <param name="x">X-coordinate in screen coordinates.</param>
        /// <param name="y">Y-coordinate in screen coordinates.</param>
        public void SetMousePosition(int x, int y)
        {
            m_CurPt = new Point(x, y);
        }

		/// <summary>
		/// Obtains the control info object for the control whose client area contains the point (x, y).
		/// </summary>
		/// <param name="x">X-coordinate in screen coordinates.</param>
		/// <param name="y">Y-coordinate in screen coordinates.</param>
		/// <param name="pRecInfo">The output object containig the information.</param>
		/// <returns>1 if successful, -1 otherwise.</returns>
		public int GetControlInfoFromPoint(int x, int y, IntPtr pRecInfo)
		{
			RecogInfo recInfo = RecogInfo.Empty;
			int Index = -1;

            // GetChildAtPoint does not touch the manager, but the field is rebuilt here so later
            // handle lookups can still initialize proxies.
            if (m_ProxyMgr == null)
            {
                m_ProxyMgr = new ProxyMgr();
            }
			// Index is the child's position in its parent as reported by
			// RobotGeneralUtility.GetChildIndex. It stays -1 when no control is found.
			Control ctrl = GetChildAtPoint(x, y, out Index);
		
			if (ctrl == null)
			{
				return -1;
			}

            // ToInt32 throws OverflowException on a 64-bit process when the handle does not fit in
            // 32 bits. RecogInfo carries the handle as an int.
            recInfo.hWnd = ctrl.Handle.ToInt32();
            recInfo.Name = ctrl.Name;
            recInfo.RealType = ctrl.GetType().ToString();
            recInfo.RobotType = RobotGeneralUtility.GetRobotControlType(ctrl.GetType());
			recInfo.Index = Index;
			
			// Passing true frees whatever the destination block already holds, so pRecInfo must
			// point to a valid RecogInfo. A block that is uninitialized or already freed must not
			// be passed.
			Marshal.StructureToPtr(recInfo, pRecInfo, true);

			return 1;
		}

		/// <summary>
		/// Get the info object for the control given its handle
		/// </summary>
		/// <param name="hWnd">Handle of the control for which information is required.</param>
		/// <param name="pRecInfo">The output object containig the information.</param>
		/// <returns>1 if successful, -1 otherwise.</returns>
		/// <remarks>Called by: GetControlInfo after looking up the store for the cached info</remarks>
		public int GetControlInfoFromHandle(IntPtr hWnd, IntPtr pRecInfo)
		{
			RecogInfo recInfo = RecogInfo.Empty;
			int Index = -1;

			Control ctrl = GetControlFromHandle(hWnd, out Index);
				
			if (ctrl == null)
			{
				return -1;
			}

			recInfo.hWnd = ctrl.Handle.ToInt32();
			recInfo.Name = ctrl.Name;
			recInfo.RealType = ctrl.GetType().ToString();
			recInfo.RobotType = RobotGeneralUtility.GetRobotControlType(ctrl.GetType());
            recInfo.Index = Index;

			// Same marshaling as GetControlInfoFromPoint: the caller owns pRecInfo, and its
			// previous contents are released before overwrite.
			Marshal.StructureToPtr(recInfo, pRecInfo, true);			

			return 1;
		}

		/// <summary>
		/// Gets the handle of the Control from (x,y)
		/// </summary>
		/// <param name="x">X-coordinate in screen coordinates.</param>
		/// <param name="y">Y-coordinate in screen corrdinates.</param>
		/// <returns>The handle of the control found, IntPtr.Zero if not found</returns>
		/// <remarks>Called By:RobotController::TopFromPoint</remarks>
		public IntPtr GetControlHandleFromPoint(int x, int y)
		{
			Control ctrl = GetChildAtPoint(x, y);

			if (ctrl == null)
			{
				return IntPtr.Zero;
			}

			return ctrl.Handle;
		}

		/// <summary>
		/// Returns the handle of the control with scope hWndScope given the RecogInfo object
		/// </summary>
		/// <param name="hWndScope">Handle of the scope window</param>
		/// <param name="recinfo">The recognition object of a custom control with REC attribute</param>
		/// <returns>Handle of the control found. IntPtr.Zero if not found.</returns>
		/// <remarks>Called By:RobotController::ControlExist and RobotController::Faux</remarks>
		public IntPtr GetControlHandle(IntPtr hWndScope, RecogInfo recinfo)
		{
			// This throws NullReferenceException if RobotType is null. Whitespace-only types are
			// treated as unrecognizable and return IntPtr.Zero without searching.
			if (recinfo.RobotType.Trim() == String.Empty)
			{
				return IntPtr.Zero;
			}
			
			// The scope goes through GetControlFromHandle, so a scope in another AppDomain is also
			// found and its proxy initialized.
			Control ctrlScope = GetControlFromHandle(hWndScope);
			if (ctrlScope == null)
			{
				return IntPtr.Zero;
			}

			Control ctrl = RobotPlaybackUtility.GetCtrlFromRecInfo(ctrlScope, recinfo);

			if (ctrl != null)
			{
				return ctrl.Handle;
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Gets the handle of child with index nIndex
		/// </summary>
		/// <param name="hWndParent">Handle of the parent whose child control is required.</param>
		/// <param name="nIndex">Index of the child</param>
		/// <returns>Handle of the child control found. IntPtr.Zero if not found</returns>
		/// <remarks>Called By:RobotController::ChildWindow</remarks>
		public IntPtr GetChildHandleByIndex(IntPtr hWndParent, int nIndex)
		{
			// Lookup by index does not go through GetControlFromHandle, so no proxy is initialized
			// and the current point is not pushed.
			ControlFinder finder = new ControlFinder();
			Control ctrl = finder.FindChildControlAt(hWndParent, nIndex);
			if (ctrl == null)
			{
				return IntPtr.Zero;
			}

			return ctrl.Handle;
		}


        /// <summary>
        /// Gets the playback x,y co-ordinates for the control.
        /// </summary>
        /// <param name="hWndChild">Handle to the child control.</param>
        /// <param name="xStart">x-coordinate</param>
        /// <param name="yStart">y-coordinate</param>
        /// <returns>The proxy's result if successful,-1 otherwise.</returns>
        /// <remarks>Called By:RobotController::MovetoObject</remarks>
        public int GetControlPlaybackPoints(IntPtr hWndChild, string Actionstr, int ActionType,
                                            out int xStart, out int yStart, out int xEnd, out int yEnd)
        {
            // Outputs are -1 on every failure path, including a missing control, a missing proxy
            // or an exception.
            xStart = xEnd = yStart = yEnd = -1;

            Control ctrl = GetControlFromHandle(hWndChild);
            if (ctrl == null)
            {
                return -1;
            }


            try
            {
                // Only controls with a registered proxy can produce playback points. Plain
                // controls fall through to -1.
                IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
                if (ctrlProxy != null)
                {
                    Point ptStart = Point.Empty, ptEnd = Point.Empty;
                    int nResult = ctrlProxy.GetPlaybackPoints(Actionstr, ActionType, out ptStart, out ptEnd);
                    // An adapter signals "no points" by returning both points as (0,0). A real
                    // point at the parent's origin is therefore reported as -1 too. For example,
                    // start (0,0) with end (0,0) gives all four -1, but start (0,0) with end (5,7)
                    // is passed through.
                    if (ptStart == Point.Empty && ptEnd == Point.Empty)
                    {
                        xStart = yStart = xEnd = yEnd = -1;
                    }
                    else
                    {
                        xStart = ptStart.X;
                        yStart = ptStart.Y;
                        xEnd = ptEnd.X;
                        yEnd = ptEnd.Y;
                    }
                    // The adapter's own code is returned even when the points were cleared. For
                    // text fields this is the action string length.
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                Trace.Print("GetPlaybackPoints() : " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// Plays back off optical action string on the associated control.
        /// Currently is used only by the VSWinFormsasl.VSWinForms.NET.StringGrid control
        /// </summary>
        /// <param name="hWnd">The hWnd of the infested window</param>
        /// <param name="Actionstr">The action/data string</param>
        /// <returns>The proxy's result if successful, -1 otherwise.</returns>
        public int PlaybackAction(IntPtr hWnd, string Actionstr, int ActionType)
        {
            // Resolving the handle also initializes the proxy and copies m_CurPt into it before
            // the action is replayed.
            Control ctrl = GetControlFromHandle(hWnd);

            if (ctrl == null)
            {
                return -1;
            }

            try
            {
                IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
                if (ctrlProxy != null)
                {
                    return ctrlProxy.PlaybackAction(Actionstr, ActionType);
                }
            }
            catch (Exception ex)
            {
                Trace.Print("PlaybackAction(); Exception :" + ex.Message);
            }

            return -1;
        }


		/// <summary>
		/// Gets the parent (of the given controls immediate)
		/// </summary>
		/// <param name="hWndChild">Handle of the given control.</param>
		/// <returns>Handle of the parent. IntPtr.Zero if not found.</returns>
		/// <remarks>Called By:RobotController::Parent</remarks>
		public IntPtr GetParentHandle(IntPtr hWndChild)
		{
			Control ctrl = GetControlFromHandle(hWndChild);
			if (ctrl == null)
			{
				return IntPtr.Zero;
			}

            IntPtr hWndParent = IntPtr.Zero;
			try
			{
				// A registered adapter decides the logical parent, which may differ from the
				// WinForms Parent. Without an adapter, the WinForms parent is used first, then the
				// native parent window.
				IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
				if (ctrlProxy == null)
				{
					// Fallback: get the parent and return the handle.
					hWndParent = (ctrl.Parent != null) ? ctrl.Parent.Handle : WIN32.GetParent(hWndChild);
				}
				else
				{
					Control parent = ctrlProxy.GetParent();

					if (parent != null)
					{
						// If the adapter reports no parent, the result stays IntPtr.Zero; there is
						// no fallback to the native parent here.
						hWndParent = parent.Handle;
					}
				}
			}
			catch (Exception ex)
			{
                Trace.Print("GetParentHandle:: Exception is " + ex.Message);
			}
            return hWndParent;
		}

        /// <summary>
        /// Returns the adapter's action string and sets Action to the adapter's choice. Both stay
        /// "" and ACTION_DEFAULT when no control or adapter is found.
        /// </summary>
        public string GetActionData(MouseInfo mouseInfo, IntPtr hWnd, out int Action)
        {
            Action = ActionType.ACTION_DEFAULT;

            Control ctrl = null;

            // coordiantes image name & position are recorded with different interface & then there is no hWnd
            if (hWnd == IntPtr.Zero)
            {
                // With no handle, the control is found from the drag start point relative to
                // m_hWnd.
                ctrl = GetChildAtPoint(mouseInfo.xStart, mouseInfo.yStart);
            }
            else
            {
                ctrl = GetControlFromHandle(hWnd);
            }

            if (ctrl == null)
            {
                return "";
            }
            // Exceptions from the adapter are not caught here and propagate to the caller.
            IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
            if (ctrlProxy != null)
            {
                return ctrlProxy.GetActionData(mouseInfo, ref Action);
            }
            return "";
        }

        /// <summary>
        /// Gets the Recognition string from the x-y points.
        /// </summary>
        /// <param name="x">The x-coordinate in screen coordinate.</param>
        /// <param name="y">The y-coordinate in screen coordinate.</param>
        /// <returns>The recognition string.</returns>
        public string GetRecogStrFromPoint(int x, int y)
        {
            Control ctrl = GetChildAtPoint(x, y);
            
            if (ctrl == null)
            {
                return "";
            }
            
            // The adapter gives the recognition string for a plain click at the point.
            IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
            if (ctrlProxy == null)
            {
                return "";
            }
            MouseInfo mouseInfo = new MouseInfo();
            mouseInfo.xStart = mouseInfo.xEnd = x;
            mouseInfo.yStart = mouseInfo.yEnd = y;
            mouseInfo.mouseAction = MouseInfo.MOUSE_ACTION_NORMAL;
            int Action = ActionType.ACTION_DEFAULT;
            return ctrlProxy.GetActionData(mouseInfo, ref Action);
        }
        
        /// <summary>
        /// Gets the datastring for the control with handle hWnd for the given test type (can be bitwise ORed also)
        /// </summary>
        /// <param name="hWnd">Handle of the infested control.</param>
        /// <param name="DataTestType">The required data test type for which information is required.</param>
        /// <returns>The datastring of the given control.</returns>
        public string GetObjectData(IntPtr hWnd, string type, int DataTestType, out int DataFormat)
        {
            // Callers see FORMAT_ARRAY unless the adapter overwrites it.
            DataFormat = (int)Proxy.DataFormats.FORMAT_ARRAY;

            Control ctrl = GetControlFromHandle(hWnd);
            if (ctrl == null)
            {
                return "";
            }
            IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
            if (ctrlProxy == null)
            {
                return "";
            }
            try
            {
                // DataTestType may combine flags from DataTestType, such as 1 | 4 for contents
                // plus selection. Interpreting them is left to the adapter.
                return ctrlProxy.GetObjectData(DataTestType, ref DataFormat);
            }
            catch (Exception ex)
            {
                Trace.Print("GetObjectDataFromHwnd(). Exception occurred :" + ex.Message );
            }
            return "";
        }

        /// <summary>
        /// Gets the legal values for the property arg.
        /// </summary>
        /// <param name="hWnd">Handle of the infested window.</param>
        /// <param name="argProp">The property name for which legal values is required.</param>
        /// <returns>The list of legal values for the given property separated by a tab character.</returns>
        /// <remarks>Called By:RobotClient::LoadLegalValues</remarks>
        public string GetPropertyLegalValues(IntPtr hWnd, string Property)
        {
            string returnlegalvalues = "";

            Control ctrl = GetControlFromHandle(hWnd);
            if (ctrl == null)
            {
                return returnlegalvalues;
            }

            string[] LegalValues = null;
            IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
            if (ctrlProxy != null)
            {
                // A null result from the adapter yields an empty string, the same as an unknown
                // property.
                LegalValues = ctrlProxy.EnumPropertyLegalValues(Property);
            }
            else
            {
                // Without an adapter, legal values come from the runtime type of the current
                // value. A null value gives no list.
                object PropValue = PropertyUtility.GetPropertyValue(ctrl, Property);
                if (PropValue != null)
                {
                    LegalValues = PropertyUtility.EnumPropertyLegalValues(PropValue);
                }
            }

            if (LegalValues != null)
            {
                foreach (string value in LegalValues)
                {
                    // Every value, including the last, is followed by a tab. For example,
                    // {"True","False"} gives "True\tFalse\t".
                    returnlegalvalues += value + "\t";
                }
            }
            return returnlegalvalues;
        }


        /// <summary>
        /// Gets the property information (Value & Type) for the given property.
        /// </summary>
        /// <param name="hWnd">Handle of the infested window.</param>
        /// <param name="Property">The property for which information is required.</param>
        /// <param name="PropVal">The output parameter. The value of the property. (Test.VisibleFont.Name).</param>
        /// <param name="PropType">The output parameter. The type of the property.(dotNETSpy.Helper.PropertyType).</param>
        /// <returns>The returnval is -1 if error occurred in obtaining the property information.</returns>
        /// <remarks>Called By:RobotController::GetProperty</remarks>
        public int GetPropertyInfoByName(IntPtr hWnd, string Property, out string PropVal, out string PropType)
        {
            PropVal = PropType = "";
            Control ctrl = GetControlFromHandle(hWnd);
            if (ctrl == null)
            {
                return -1;
            }
            IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
            try
            {
                // Without an adapter, the property is read by reflection. Exceptions from either
                // path become -1.
                if (ctrlProxy == null)
                {
                    return PropertyUtility.GetProperty(ctrl, Property, out PropVal, out PropType);
                }
                return ctrlProxy.GetPropertyInfo(Property, out PropVal, out PropType);
            }
            catch (Exception ex)
            {
                Trace.Print("GetPropertyInfo::Exception :" + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// Gets the property information by index.
        /// </summary>
        /// <param name="hWnd">The infested control hwnd</param>
        /// <param name="PropIndex">The property index.</param>
        /// <param name="PropVal">The out parameter property value</param>
        /// <param name="PropType">The out parameter  property type</param>
        /// <returns>-1 if Failure</returns>
        public int GetPropertyInfoByIndex(IntPtr hWnd, int PropIndex, out string PropVal, out string PropType)
        {
            PropVal = PropType = "";
            Control ctrl = GetControlFromHandle(hWnd);
            if (ctrl == null)
            {
                return -1;
            }
            //  get the properties
            Type ctrlType = ctrl.GetType();
            // The index refers to the public instance properties of the runtime type, in
            // reflection order. That order is not guaranteed to be stable, so the same index may
            // name a different property on another runtime.
            System.Reflection.PropertyInfo[] properties = ctrlType.GetProperties();
            // Valid indexes run from 0 to Length-1. Anything else, including an empty property
            // list, returns -1.
            if (properties.Length > 0 && PropIndex > -1 && PropIndex < properties.Length)
            {
                return PropertyUtility.GetProperty(ctrl, properties[PropIndex].Name, out PropVal, out PropType);
            }
            return -1;
        }

        /// <summary>
        /// Gets all the properties of the given control separated by a tab.
        /// Used instead of GetProperty as we have a known number of properties beforehand.
        /// </summary>
        /// <param name="hWnd">Handle of the infested window.</param>
        /// <returns>All the properties of the given control separated by a tab.</returns>
        /// <remarks>Called By:RobotClient::GetProperties</remarks>
        public string GetAllProperties(IntPtr hWnd)
        {
            Control ctrl = GetControlFromHandle(hWnd);
            if (ctrl == null)
            {
                return null;
            }

            try
            {
                IControlProxy proxy = ProxyMgr.GetProxy(ctrl);
                if (proxy != null)
                {
                    string[] AllProps = proxy.GetPropertyNames();
                    // The capacity argument is the count of names, not characters; it only
                    // presizes the buffer.
                    System.Text.StringBuilder strBuilder = new System.Text.StringBuilder(AllProps.Length);
                    for (int k = 0, nLength = AllProps.Length; k < nLength; k++)
                    {
                        // Adapter names are joined with CRLF, including a trailing one. This
                        // differs from the tab joining used for legal values.
                        strBuilder.Append(AllProps[k] + "\r\n");
                    }
                    return strBuilder.ToString();
                }
                // Controls without an adapter use the reflection listing, whose separator is set
                // by PropertyUtility.
                return PropertyUtility.GetProperties((object)ctrl);

            }
            catch (Exception ex)
            {
                Trace.Print("GetAllProperties:: Exception is " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Sets the value of the given control's property.
        /// </summary>
        /// <param name="hWnd">Handle of the infested window.</param>
        /// <param name="PropName">The name of the property.</param>
        /// <param name="PropValue">The value to be set for the given property of the given control.</param>
        /// <returns>Returns the result of setting the property, or 60006 (invalid handle) if the control is not found.</returns>
        public int SetProperty(IntPtr hWnd, string PropName, object PropValue)
        {
            Control ctrl = GetControlFromHandle(hWnd);
            if (ctrl == null)
            {
                // The documented code for a handle with no matching control. Other paths return
                // whatever the adapter or PropertyUtility reports.
                return PropertyErrorConstants.PROPERR_OBJECTNOTVALID;
            }

            IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
            if (ctrlProxy != null)
            {
                return ctrlProxy.SetProperty(PropName, PropValue);
            }

            return PropertyUtility.SetProperty(ctrl, PropName, PropValue);
        }

        /// <summary>
        /// Returns the available object data tests for the given control
        /// </summary>
        /// <param name="hWnd">The handle of the control</param>
        /// <param name="DataTests">The out parameter of the object data tests</param>
        /// <returns>-1 if Failure</returns>
        public int EnumObjectDataTests(IntPtr hWnd, [MarshalAs(UnmanagedType.SafeArray)] out DataTest[] DataTests)
        {
            DataTests = null;

            Control ctrl = GetControlFromHandle(hWnd);
            if (ctrl == null)
            {
                return -1;
            }

            object[] Tests = null;
            try
            {
                //	this will be run for the proxy controls
                IControlProxy ctrlProxy = ProxyMgr.GetProxy(ctrl);
                if (ctrlProxy != null)
                {
                    // The return value of RegisterDataTests is ignored; only the filled array
                    // decides success.
                    ctrlProxy.RegisterDataTests(out Tests);
                    if (Tests != null && Tests.Length > 0)
                    {
                        DataTests = new DataTest[Tests.Length];
                        // Array.CopyTo throws InvalidCastException if any element is not a
                        // DataTest. That is caught below and reported as -1.
                        Tests.CopyTo(DataTests,0);
                        Trace.Print("No object data tests available for :" + DataTests[0].Name);
                        return 1;
                    }
                    Trace.Print("No object data tests available for :" + ctrl.GetType().ToString());
                }
                // Controls without an adapter have no data tests and always get -1.
                return -1;
            }
            catch (Exception ex)
            {
                Trace.Print("EnumObjectDataTests().Exception :" + ex.Message);
            }
            return -1;
        }

        private Control GetControlFromHandle(IntPtr hWnd)
        {
            // The lookup first tries the current AppDomain, which is the cheap path.
            Control ctrl = Control.FromHandle(hWnd);

            if (ctrl == null)
            {
                //	Cross-domain : different AppDomain in the same process
                ControlFinder finder = new ControlFinder();
                // The finder searches other AppDomains and sets up the proxy there, so m_ProxyMgr
                // is not used on this path.
                ctrl = finder.FindControlAndCreateProxy(hWnd);
            }
            else
            {
                if (m_ProxyMgr == null)
                {
                    m_ProxyMgr = new ProxyMgr();
                }
                // Initializes or refreshes the adapter for the control before any
                // ProxyMgr.GetProxy call in the public methods.
                m_ProxyMgr.InitializeProxy(ctrl);
            }

            if (ctrl != null)
            {
                try
                {
                    BaseProxy Pr = ProxyMgr.GetProxy(ctrl) as BaseProxy;
                    if (Pr != null)
                    {
                        // Each lookup pushes the last known mouse point into the adapter, so
                        // adapters read the position as of this resolve. A failure here is traced
                        // and does not stop the control from being returned.
                        Pr.m_Pt = m_CurPt;
                    }
                }
                catch (Exception ex)
                {
                    Trace.Print("GetControlFromHandle::Error setting control position.Exception:" + ex.Message);
                }
            }
            return ctrl;
        }

        /// <summary>
        /// Gets the Control from the handle.
        /// </summary>
        /// <param name="hWnd">Handle to the infested window.</param>
        /// <param name="Index">
        ///  The index of this control in the parent control. If this control 
        ///  is the top level window, then the Index is -1.
        /// </param>
        /// <returns>
        /// Returns the Control instance if found, null otherwise.
        /// </returns>
        private Control GetControlFromHandle(IntPtr hWnd, out int Index)
        {
            Index = -1;

            Control ctrl = GetControlFromHandle(hWnd);

            if (ctrl != null)
            {
                // A top-level control is documented to give -1.
                Index = RobotGeneralUtility.GetChildIndex(ctrl);
                return ctrl;
            }
            return null;
        }

        /// <summary>
        /// Returns the immediate child Control greater than Parent from coordinates x,y
        /// </summary>
        /// <param name="x">X-coordinate in screen coordinates. The hWnd is given in hWnd.</param>
        /// <param name="y">Y-coordiante in screen coordinates. the hWnd is given in hWnd.</param>
        /// <returns>Returns the child control at the specified point</returns>
        private Control GetChildAtPoint(int x, int y)
        {
            // Only m_hWnd's own AppDomain is searched. If that window is not a WinForms control
            // here, the result is null.
            Control ctrlParent = Control.FromHandle(m_hWnd);
            Control ctrl = null;

            if (ctrlParent != null)
            {
                Point ptClient = new Point(x, y);
                // RecChildCtrlAtPoint expects client coordinates of ctrlParent, while
                // EnumerateControls below takes screen coordinates again.
                ptClient = ctrlParent.PointToClient(ptClient);

                bool bIsChild = false;

                //		Checks if the Control directly exists at the Point. if not goes on and looks for child controls at
                //		this point. if found, recursively does the same
                RobotRecordingUtility.RecChildCtrlAtPoint(ctrlParent, ptClient, ref bIsChild, ref ctrl);

                //		If the control is not found with the above approach then we recursively check contained controls too.
                if (!bIsChild)
                    ctrl = RobotRecordingUtility.EnumerateControls(ctrl, ctrlParent.PointToScreen(ptClient));

                // If no child matches, the host control itself is the hit.
                ctrl = (ctrl != null) ? ctrl : ctrlParent;
                //		This is done to restrict the recording only in the process space.
                //		Becoz for Worksheet and other controls which are part of the infestor and not the
                //		app window being recorded this will return null handle.
                if (ctrl.Parent == null && ctrl.TopLevelControl == null)
                {
                    return null;
                }
            }

            return ctrl;
        }

        /// <summary>
        /// Returns the immediate child Control greater than Parent from coordinates x,y
        /// </summary>
        /// <param name="x">X-coordinate in screen coordinates. The hWnd is given in hWnd.</param>
        /// <param name="y">Y-coordiante in screen coordinates. the hWnd is given in hWnd.</param>
        /// <param name="Index">The Index of the child logiically containing the child</param>
        private Control GetChildAtPoint(int x, int y, out int Index)
        {
            Index = -1;

            Control ctrlParent = Control.FromHandle(m_hWnd);
            Control ctrl = null;

            if (ctrlParent != null)
            {
                Point ptClient = new Point(x, y);
                ptClient = ctrlParent.PointToClient(ptClient);

                bool bIsChild = false;

                //		Checks if the Control directly exists at the Point. if not goes on and looks for child controls at
                //		this point. if found, recursively does the same
                RobotRecordingUtility.RecChildCtrlAtPoint(ctrlParent, ptClient, ref bIsChild, ref ctrl);

                //		If the control is not found with the above approach then we recursively check contained controls too.
                if (!bIsChild)
                    ctrl = RobotRecordingUtility.EnumerateControls(ctrl, ctrlParent.PointToScreen(ptClient));

                // This fallback matches the index-free overload; only the index step differs.
                ctrl = (ctrl != null) ? ctrl : ctrlParent;
                //		This is done to restrict the recording only in the process space.
                //		Becoz for Worksheet and other controls which are part of the infestor and not the
                //		app window being recorded this will return null handle.
                if (ctrl.Parent == null && ctrl.TopLevelControl == null)
                {
                    return null;
                }
            }
            // When m_hWnd is not a control here, ctrl is null at this point and is passed to
            // GetChildIndex unchanged.
            Index = RobotGeneralUtility.GetChildIndex(ctrl);
            return ctrl;
        }
	}

    /// <summary>
    /// Supports the Windows WinEvent Hook mechanism - this is same as the hook mechanism provided by the
    /// Win32 platform except that this mechanism is entirely managed.
    /// </summary>
    [ComVisible(false)]
    public class WinEventHook
    {
        /// <summary>
        /// IntPtr.Zero means no hook is installed, so UninstallHook treats a second call as
        /// success.
        /// </summary>
        protected IntPtr m_hWinEventHook = IntPtr.Zero;

        /// <summary>
        /// Constructor for the WinEventHook. Does nothing.
        /// </summary>
        public WinEventHook()
        {
        }

        /// <summary>
        /// Install the managed hook and associate the process and threads with the given callback delegate.
        /// </summary>
        /// <param name="ProcId">The process Id to be hooked. Can be 0 for all processes.</param>
        /// <param name="ThreadId">The managed thread Id to be hooked. Can be 0 for all threads.</param>
        /// <param name="WinEventDelegate">The A/C-style callback delegate to be called by the hook manager</param>
        /// <returns>True if the hook was installed, false otherwise.</returns>
        public bool InstallHook(int ProcId, int ThreadId, WinEventProc WinEventDelegate)
        {
            // A managed delegate cannot be mapped into another process, so the hook is out of
            // context and takes no module. The delegate must also stay referenced by the caller
            // for the hook's lifetime, or the collected delegate will be called.
            // Only create and destroy events are hooked.
            m_hWinEventHook = SetWinEventHook(EVENT_OBJECT_CREATE, EVENT_OBJECT_DESTROY, IntPtr.Zero, WinEventDelegate, ProcId, ThreadId, WINEVENT_OUTOFCONTEXT);
            if (m_hWinEventHook == IntPtr.Zero)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uninstalls the hook.
        /// </summary>
        /// <returns>True if unhooking (uninstalling the hook) was successful, false otherwise.</returns>
        public bool UninstallHook()
        {
            if (m_hWinEventHook == IntPtr.Zero)
            {
                return true;
            }

            // The handle is cleared only on success, so a failed unhook can be retried.
            if (UnhookWinEvent(m_hWinEventHook))
            {
                m_hWinEventHook = IntPtr.Zero;
                return true;
            }
            return false;
        }


        [ComVisible(false)]
        public delegate void WinEventProc(IntPtr hWinEventHook, int ev, IntPtr hWnd, int idObject, int idChild, int dwEventThread, int dwmsEventTime);

        [DllImport("user32", EntryPoint = "SetWinEventHook")]
        public static extern IntPtr SetWinEventHook(int eventMin, int eventMax, IntPtr hmodWinEventProc,
            WinEventProc lpfnWinEventProc, int idProcess, int idThread, int dwFlags);

        [DllImport("user32", EntryPoint = "UnhookWinEvent")]
        public static extern bool UnhookWinEvent(IntPtr hWinEventHook);

        public const int EVENT_OBJECT_CREATE = 0x8000;
        public const int EVENT_OBJECT_DESTROY = 0x8001;

        /// <summary>
        /// Win32 WINEVENT_* flags; these are bit values and may be ORed, except OUTOFCONTEXT which
        /// is zero.
        /// </summary>
        public const int WINEVENT_INCONTEXT = 4;			// zero is required for 95/98/Me.  Called within client thread context, not exported	
        public const int WINEVENT_OUTOFCONTEXT = 0;		// Events are ASYNC	
        public const int WINEVENT_SKIPOWNTHREAD = 1;		// Don't call back for events on installer's thread	
        public const int WINEVENT_SKIPOWNPROCESS = 2;

        public const uint OBJID_WINDOW = 0;
        /// <summary>
        /// Win32 object id -4 stored as unsigned.
        /// </summary>
        public const uint OBJID_CLIENT = 0xFFFFFFFC;
    }

	/// <summary>
	/// The GUID and dual layout fix the COM identity. The method order below is the vtable order,
	/// so adding or reordering members breaks existing native callers.
	/// </summary>
	[Guid("DCC308B7-82FB-3C87-BA5F-6F09527D3C35")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRbtWindowProxy
	{
		string GetContextFormName();
		void SetMousePosition(int x, int y);
		IntPtr GetControlHandleFromPoint(int x, int y);
		int GetControlInfoFromPoint(int x, int y, IntPtr pRecInfo);
		int GetControlInfoFromHandle(IntPtr hWnd, IntPtr pRecInfo);

        int GetPropertyInfoByName(IntPtr hWnd, string Property, out string PropVal, out string PropType);
        int GetPropertyInfoByIndex(IntPtr hWnd, int PropIndex, out string PropVal, out string PropType);
        string GetPropertyLegalValues(IntPtr hWnd,	string property);
        string GetAllProperties(IntPtr hWnd);
        int SetProperty(IntPtr hWnd, string PropName, object PropValue);
        int EnumObjectDataTests(IntPtr hWnd, [MarshalAs(UnmanagedType.SafeArray)] out DataTest[] DataTests);
        string GetObjectData(IntPtr hWnd, string type, int DataTestType, out int DataFormat);
		IntPtr GetControlHandle(IntPtr hWndScope, RecogInfo recinfo);
		IntPtr GetChildHandleByIndex(IntPtr hWndParent, int nIndex); 
		IntPtr GetParentHandle(IntPtr hWndChild);
		string GetActionData(MouseInfo mouseInfo, IntPtr hWnd, out int ActionType);
        string GetRecogStrFromPoint(int x, int y);
		int GetControlPlaybackPoints(IntPtr hWnd, string Actionstr, int ActionType, out int xStart, out int yStart, out int xEnd, out int yEnd);
		int PlaybackAction(IntPtr hWnd, string Actionstr, int ActionType);
	}

	/// <summary>
	/// Constant strings; nothing in these files reads them.
	/// </summary>
	public struct Product
	{
		public const string Version =			"2006.0.0.932";
		public const string Company =             "Fabrikam Labs";
		public const string Name =                "Fabrikam Recorder";
		public const string Copyright =           "Copyright(C) Fabrikam Labs 1991 - 2004";
		public const string AssemblyTitle =       "Fabrikam Recorder for .NET";
		public const string AssemblyDescription = "Fabrikam Recorder for Microsoft(R) Visual Studio";
	}

	[ComVisible(false), SuppressUnmanagedCodeSecurity]
	public interface IWindowMonitor
	{
		bool StartMonitor(IWindowInfestor wndInfestor);
		bool StopMonitor();

		bool IsMonitoring();
	}
	
	[ComVisible(false), SuppressUnmanagedCodeSecurity]
	public interface IWindowInfestor
	{
		bool InfestWindow(IntPtr hWnd);
		bool DisinfestWindow(IntPtr hWnd);
		bool InfestWindowInParentChain(IntPtr hWnd, ref IntPtr hWndInfested);
		bool DisinfestWindowInParentChain(IntPtr hWnd, ref IntPtr hWndDisinfested);
	};

	/// <summary>
	/// Sequential layout with CharSet.Auto is marshaled field by field in this order. Native
	/// callers depend on seven ints in exactly this sequence.
	/// </summary>
	[Serializable,StructLayout(LayoutKind.Sequential,CharSet = CharSet.Auto)]
	public struct MouseInfo
	{
		/// <summary>
		/// The plain click, the mouseAction value the proxies record as a click.
		/// </summary>
		public const int MOUSE_ACTION_NORMAL = 0;

		public int	mouseAction;
		public int	buttonFlags;
		public int	eventDelay;
		public int	xStart;
		public int	yStart;
		public int	xEnd;
		public int	yEnd;
	}

}
