using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using dotNETSpy.Helper;

namespace dotNETSpy.Proxy
{
	[ComVisible(false)]
	public class BaseProxy : MarshalByRefObject, IControlProxy
	{
		internal Control m_Ctrl = null;
		internal Point m_Pt;

		// Property : Control
		public Control Control
		{
			get 
			{
				return m_Ctrl;
			}

			set
			{
				m_Ctrl = value;
			}
		}

		// Property : MousePosition
		public Point MousePosition
		{
			get
			{
				return m_Pt;
			}
		}

		// Summary:
		//		Default Constructor
		public BaseProxy()
		{
			m_Ctrl = null;
		}
	
		// Summary:
		//		Virtual function called to attach the proxy to a control
		//	Input:
		//		c - The controls to attach to the proxy
		public virtual void Attach(Control c)
		{
			m_Ctrl	 = c;
		}

		// Summary:
		//		Virtual function called to fetch the action data for a specified point
		//	Input:
		//		mi - MouseInfo having the required mouse information
		//		Action - Action type that the mouse is performing
		//	Returns: The action data 
		public virtual string GetActionData(MouseInfo mi, ref int Action)
		{
			try
			{
				String ActionData = "";
				// Reads SelectedItem and SelectedIndex by reflection, so any control exposing
				// those names works; a control without SelectedItem gives an empty string.
				Type type	= m_Ctrl.GetType();
				PropertyInfo lbItem = type.GetProperty("SelectedItem");
				if (lbItem == null)
					return "";
				object value = lbItem.GetValue(m_Ctrl, null);
				if (value != null) 
				{
					// Action is only set when an item is selected; otherwise the caller's value
					// stays.
					Action = ProxyUtils.ActionClick;
					ActionData = "Text=" + value.ToString();
				}
            
				lbItem = type.GetProperty("SelectedIndex");
				value = lbItem.GetValue(m_Ctrl, null);
				// With a selected item this builds "Text=<item>;Index=<n>", otherwise just the
				// index.
				ActionData = (ActionData == "") ? value.ToString() : ActionData + ";Index=" + value.ToString();
				return ActionData;
			}
			catch (Exception ex)
			{
				Trace.Print("Exception occurred in GetActionStringFromPoint. Message " + ex.Message);
			}
			return "";
		}

		// Summary :
		//		Virtual function to let control proxy to override the data tests , so proxy can specify custom object data tests
		// Input:
		//		DataTests - As serialized object array of DataTest objects
		//  Returns:
		//		-1  if no custom object data test needs to be passed
		//		1   otherwise
		public virtual int RegisterDataTests([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] out object[] DataTests)
		{
			DataTests = null;
			return -1;
		}
		
		// Summary:
		//		Virtual function to let control proxy determine where playback should take place
		// Input:
		//		Actionstr - The ActionString for the control which is attached to the record
		//		ActionType - 
		//	Output:
		//		ptStart - Point where MouseDown is requred
		//		ptEnd - Point where MouseUp is required
		//	Returns:
		//		1   on success 
		//		-1  if invalid action data or playback can be performed at any point in control
		//			or playback point cannot be calculated
		//		
		public virtual int GetPlaybackPoints(string Actionstr, int ActionType, out Point ptStart, out Point ptEnd)
		{
			ptStart = ptEnd = Point.Empty;
			return -1;
		}

		// Summary :
		//		Virtual function that gets the object data from the control
		//	Input:
		//		DataTest - Type of Object data that is required
		//	Returns:
		//		The object data as formatted string
		public virtual string GetObjectData(int DataTest, ref int Format)
		{
			try
			{
				String ObjectData = "";
				if (DataTest == ProxyUtils.ObjDataTestItems)
				{
					Type type = m_Ctrl.GetType();
					PropertyInfo itemsProp = type.GetProperty("Items");
					if (itemsProp == null)
						return "";
					
					object itemsValue = itemsProp.GetValue(m_Ctrl, null);
					if ( itemsValue == null)
						return "";
					
					if ( itemsValue is IList)
					{
						System.Collections.IList list = itemsValue as IList;
						foreach (object obj in list)
						{
							// Items are joined by CRLF with no trailing separator, e.g. items a
							// and b give "a\r\nb".
							ObjectData = (ObjectData == "")? obj.ToString() : ObjectData + "\r\n" + obj.ToString();
						}
						return ObjectData;
					}
				}
			} 
			catch (Exception ex)
			{
				Trace.Print("Exception during default object data: " + ex.Message);
			}
			// Any data test other than items, a non-list Items value, or an exception falls back
			// to the control's Text.
			return m_Ctrl.Text;
		}
	
		// Summary :
		//		Virtual function that performs the custom playback action on the control attached to this proxy
		// Input:
		//		Actionstr - The Action String corresponding to the playback point
		// Returns
		//		1 - Playback was a success
		//		-1- otherwise
		public virtual int PlaybackAction(string Actionstr, int ActionType)
		{
			return -1;
		}

		// Virtual function to be called to detach 
		public virtual void Detach()
		{
		}

		// Virtual function that gets the parent control
		public virtual Control GetParent()
		{
			// A control without a managed parent is resolved through the native parent window
			// handle, so controls hosted under a foreign window still report a parent.
			Control parent = m_Ctrl.Parent;
			if (parent == null)
			{
				IntPtr hwnd = WIN32.GetParent(m_Ctrl.Handle);
				if (hwnd != IntPtr.Zero)
				{
					ControlFinder cf = new ControlFinder();
					parent = cf.FindControl(hwnd);
				}
			}
			return parent;
		}

		// Virtual function to get the property names of the control this proxy is attached to.
		public virtual string[] GetPropertyNames()
		{			
			return PropertyUtility.GetProperties(m_Ctrl);
		}

		// Virtual function that gets the enumerated list of legal values for a specified property
		public virtual string[] EnumPropertyLegalValues(string Property)
		{
			object value = PropertyUtility.GetPropertyValue(m_Ctrl, Property);
			if ( value == null)
				return null;
			
			return PropertyUtility.EnumPropertyLegalValues(value);
		}

		// Virtual function that gets the value of the property and returns the property type too
		public virtual int GetPropertyInfo(string Property, out string PropVal, out string PropType)
		{
			// Cleared first because out parameters must be assigned before the call can return on
			// every path.
			PropVal	= PropType = string.Empty;
			return PropertyUtility.GetProperty(m_Ctrl, Property, out PropVal, out PropType);
		}
		
		// Virtual function to set a property on the control this proxy is attached to.
		public virtual int SetProperty(string PropName, object PropValue)
		{			
			return PropertyUtility.SetProperty(m_Ctrl, PropName, PropValue);
		}
	}
}
