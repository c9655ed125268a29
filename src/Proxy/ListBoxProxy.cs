using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;
using dotNETSpy.Helper;
namespace dotNETSpy.Proxy
{
	[ComVisible(false)]
	public class ListBoxProxy : BaseProxy
	{
		private ListBox m_lb = null;

		public override void Attach(Control c)
		{
			base.Attach (c);

			m_lb = c as ListBox;
		}

		// Summary:
		//		Virtual function to let control proxy determine where playback should take place
		// Input:
		//		Actionstr - The ActionString for the control which is attached to the record
		//	Output:
		//		ptStart - Point where MouseDown is requred
		//		ptEnd - Point where MouseUp is required
		//	Returns:
		//		1   on success 
		//		-1  if invalid action data or playback point cannot be calculated
		//		
		public override int GetPlaybackPoints(string actionstr, int ActionType, out Point ptStart, out Point ptEnd)
		{
			// Action Data String
			// Index=<indexno>;Text=<Text Associated with that point>
			string[] strData = actionstr.Split(';');
			int SelIndex = -1;

			ptStart = ptEnd = Point.Empty;
			// For all the elements
			foreach (string str in strData)
			{
				// if its starts with Index , 
				//	the action was performed in ListBox Range
				//	eg. Index=1
				if(str.StartsWith(ProxyUtils.ACTION_STR_INDEX))
				{
					// fetch the index for the ListBoxItem
					SelIndex = int.Parse(str.Substring(ProxyUtils.ACTION_STR_INDEX.Length+1));
					break;
				}
				else
					// else look the item up by its text
					// eg. Text=0
					if  (str.StartsWith(ProxyUtils.ACTION_STR_TEXT))
				{
					// fetch the text
					string strText = str.Substring(ProxyUtils.ACTION_STR_TEXT.Length+1);
					// An exact text match is tried first; for bound lists the DisplayMember values
					// are searched when that fails.
					SelIndex = m_lb.FindStringExact(strText);
					if ((SelIndex < 0) &&  (m_lb.DisplayMember != null) && (m_lb.DisplayMember.Trim() != String.Empty))
						SelIndex = GetItemIndex(strText);
				}
			}

				// if point is valid
			if (SelIndex >= 0)
			{
				// get the rectangle for that item
				Rectangle r = m_lb.GetItemRectangle(SelIndex);
				// convert it into screen coordinates since everything in our app
				// maps it in terms of absolute screen coords
				r = m_lb.RectangleToScreen(r);
				// get the point for this rectangle
				ptStart = ptEnd = ProxyUtils.GetRectCenterPoint(r);
				return 1;
			}

			// return status
			return -1;
		}

		// Summary:
		//		Function that gets the action data for the current selection
		//	Input:
		//		mi - MouseInfo having the mouse position
		// Returns:
		//		String corresponding to the action to be performed at (x, y) 
		public override string GetActionData(MouseInfo mi, ref int Action)
		{	
			try
			{
				// Only a normal mouse action sets a click; a held key overrides it with -1.
				if (mi.mouseAction == MouseInfo.MOUSE_ACTION_NORMAL)
					Action = ProxyUtils.ActionClick;
				
				if (ProxyUtils.HasKeyState(mi.buttonFlags))
					Action = ActionType.ACTION_DEFAULT;
				
				return GetActionDataForCurrentSelection(mi);
			} 
			catch (Exception ex)
			{
				Trace.Print("Exception occurred in GetActionStringFromPoint. Message " + ex.Message);
			}
			return "";
		}

		// Summary:
		//		Function that gets the items in the control
		//	Input:
		//		DataTest - Type of datatest
		//	Output:
		//		Format - Format of the output to be displayed
		//  Returns:
		//		Strings containing data contents of the control	
		public override string GetObjectData(int DataTest, ref int Format)
		{
			if (DataTest != ProxyUtils.ObjDataTestItems)
				return "";

			Format = ProxyUtils.FormatText;
			string ObjDataText = "";
			ListBox.ObjectCollection Items = m_lb.Items;
			foreach (object item in Items)
			{
				// Each item ends with a record separator, so an empty list gives an empty string.
				ObjDataText += GetItemText(item, m_lb.DisplayMember) + ProxyUtils.RecordSeperator;
			}

			return ObjDataText;
		}

		public override int GetPropertyInfo(string Property, out string PropVal, out string PropType)
		{
			PropType = PropVal = string.Empty;

			// In addition to property value, also set the type of the property
			// all default properties are strings in listbox
			// so setting type to string
			PropType = typeof(string).FullName;

			switch(Property)
			{
				case "Items":
					PropVal = GetItemsDisplayText(m_lb.Items, m_lb.DisplayMember);
					break;
				case "SelectedItems":
					PropVal = GetItemsDisplayText(m_lb.SelectedItems, m_lb.DisplayMember);
					break;
				case "SelectedItem":
					PropVal = GetItemText(m_lb.SelectedItem, m_lb.DisplayMember);
					break;
				case "SelectedValue":
					// SelectedValue is formed from the selected item's ValueMember, not the
					// ListBox SelectedValue property.
					PropVal = GetItemText(m_lb.SelectedItem, m_lb.ValueMember);
					break;
				default:
					return base.GetPropertyInfo (Property, out PropVal, out PropType);
			}

			return ProxyUtils.Status_Success;
		}

		// Summary:
		//		Helper function that returns the displaytext of all items in the collection
		private string GetItemsDisplayText(ICollection col, string Member)
		{
			string str = string.Empty;
			try
			{
				object itemtext;
				foreach (object item in col)
				{
					itemtext = PropertyUtility.GetPropertyValue(item, Member);
					// An item with no usable member value falls back to the item's own text.
					if ( (itemtext == null) || (itemtext != null) && (itemtext.ToString().Trim() == string.Empty))
						itemtext = item;

					str += itemtext.ToString() + ProxyUtils.RecordSeperator;
				}
			}
			catch (Exception ex)
			{
				Trace.Print("ListBoxProxy::GetItemsDisplayText: Exception " + ex.Message);
			}
			return str;
		}
		
		// Summary:
		//		Helper function that returns the text of the item if displaymember is defined for the ListBox
		internal static string GetItemText(object item, string DispMember)
		{
			string strItemText	= string.Empty;
			
			try
			{
				// With a DisplayMember set and no value for it, the result is empty rather than
				// the item's text.
				if ((DispMember != null) && (DispMember != string.Empty))
				{
					object DispMemberVal = PropertyUtility.GetPropertyValue(item, DispMember);
					if (DispMemberVal != null)
						strItemText = DispMemberVal.ToString();
				}
				else
					strItemText = item.ToString();
			} 
			catch (Exception ex)
			{
				Trace.Print("ListBoxProxy::GetItemText->Exception " + ex.Message);
			}
			return strItemText;
		}

		// Summary:
		//		Helper function that fetches the actiondata for the current selection for the 
		//		listbox upon a mouse event
		//	Input:
		//		mi - MouseInfo having the mouse position
		//	Output:
		//		ActionString
		private string GetActionDataForCurrentSelection(MouseInfo mi)
		{
			string ActionData = "";
			int CurrentIndex = -1;

			// Fetch client relative co
			Point PtClientRelative = m_lb.PointToClient(new Point(mi.xStart, mi.yStart));
			// IndexFromPoint takes client coordinates; a point off every item gives no action
			// data.
			CurrentIndex = m_lb.IndexFromPoint(PtClientRelative);

			if (CurrentIndex != -1 )
			{
				// Produces "Index=<n>;Text=<text>", the form GetPlaybackPoints parses; a
				// zero-based index is recorded.
				ActionData = ProxyUtils.ACTION_STR_INDEX + "=" + CurrentIndex;
				
				// if Display Member Present
				// Use the DisplayMember to formulate the text and use it
				object CurSel = m_lb.Items[CurrentIndex];
				if ((m_lb.DisplayMember != null) && (m_lb.DisplayMember.Trim() != String.Empty))
				{
					object DispMemberVal = PropertyUtility.GetPropertyValue(CurSel, m_lb.DisplayMember);
					if (DispMemberVal != null)
						CurSel = DispMemberVal;
				}

				// convert the returned hit test value to string
				if (CurSel != null)
					ActionData = ActionData + ";" + ProxyUtils.ACTION_STR_TEXT + "=" + CurSel.ToString();
			}
			return ActionData;
		}
		
		private int GetItemIndex(string DisplayText)
		{
			foreach (object item in m_lb.Items)
			{
				object value = PropertyUtility.GetPropertyValue(item, m_lb.DisplayMember);
				if ( (value != null) && (value.ToString() == DisplayText))
					return m_lb.Items.IndexOf(item);
			}
			return -1;
		}
	}
}
