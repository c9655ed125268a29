using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace dotNETSpy.Proxy
{
	#region ListViewProxy
	/// <summary>
	/// ListViewProxy: Intercepts ListView Events.
	/// </summary>
	[ComVisible(false)]
	public class ListViewProxy : BaseProxy
	{
		/// <summary>
		/// Attach : Overrides BaseProxy::Attach
		/// </summary>
		/// <param name="c"></param>
		public override void Attach(System.Windows.Forms.Control c)
		{
			// The ItemCheck handler records the new check state so the click that follows can be
			// reported as a check or uncheck action.
			base.Attach(c);
			
			// Register for all the events that this control has to offer
			m_ItemCheckHandler = new ItemCheckEventHandler(this.OnItemChecked);
			(m_Ctrl as ListView).ItemCheck += m_ItemCheckHandler;
	
		}

		/// <summary>
		/// Detach: Overrides BaseProxy::Detach
		/// </summary>
		public override void Detach()
		{
			(m_Ctrl as ListView).ItemCheck -= m_ItemCheckHandler;
		}
	
		/// <summary>
		/// GetActionData: Overrides BaseProxy::GetActionData
		/// </summary>
		/// <param name="mi"></param>
		/// <param name="Action"></param>
		/// <returns></returns>
		public override string GetActionData(MouseInfo mi, ref int Action)
		{	
			try
			{
				ListView list_view = m_Ctrl as ListView;
				if (list_view == null)
				{
					return "";
				}
					
				// Do nothing if the mouse action is a drag operation
				// this is identified by a diff b/w start (x,y)
				// and end (x,y) co-ordinates
				if (mi.xStart != mi.xEnd || mi.yStart != mi.yEnd)
					return string.Empty;

				if (mi.mouseAction == MouseInfo.MOUSE_ACTION_NORMAL)
					Action = ActionType.ACTION_SELECT;

				// Take the screen coordinates (xpos,ypos) and convert it to the control's 
				// coordinate system (by taking into account the window parent recursively)
				Point pt = list_view.PointToClient(new Point(mi.xStart, mi.yStart));
			
				// Now we've the coordinates in the Listview's coordinate system
				// For checkboxes, we've to find the rectangle and check
				// if the pt falls in it.
				ListViewItem lvi = list_view.GetItemAt(pt.X,pt.Y);
				// A click on empty space below the last item hits no item and records nothing.
				if (lvi == null)
					return "";

				// Action Info format: Index=<item_index>;Text=<item_text>
				string ActionToRet = "Index=" + lvi.Index + ";Text=" + lvi.Text;
				// ItemCheck fires before the click is turned into action data, so m_CheckState
				// holds the state the click produced; it is reset to Indeterminate once used, so a
				// later plain click is not reported as a check change.
				if (list_view.CheckBoxes && mi.mouseAction == MouseInfo.MOUSE_ACTION_NORMAL)
				{
					if (m_CheckState != CheckState.Indeterminate)
					{
						if (m_CheckState == CheckState.Checked)
							Action = ActionType.ACTION_CHECK;
						else if (m_CheckState == CheckState.Unchecked)
							Action = ActionType.ACTION_UNCHECK;
						m_CheckState = CheckState.Indeterminate;
					}
				}

				// Special provision for shift/ctrl-like clicks so that they
				// will be discarded.
				if (ProxyUtils.HasKeyState(mi.buttonFlags))
					Action = ActionType.ACTION_DEFAULT;
				return ActionToRet;
			}
			catch(Exception e)
			{
				Trace.Print("Exception in ListViewProxy::GetActionData() " + e.Message);
			}
			return "";
		}

	
		/// <summary>
		/// GetPlaybackPoint: Overrides BaseProxy::GetPlaybackPoint
		/// </summary>
		/// <param name="actionstr"></param>
		/// <param name="Action"></param>
		/// <param name="ptStart"></param>
		/// <param name="ptEnd"></param>
		/// <returns></returns>
		public override int GetPlaybackPoints(String actionstr, int Action, out Point ptStart, out Point ptEnd)
		{
			ptStart = ptEnd = Point.Empty;
			try
			{
				ListView list_view = m_Ctrl as ListView;
				if (list_view == null)
					return -1;
				string[] ActionData = actionstr.Split(';');
				int iIndex = -1;
				string strItem = "";
				ListViewItem item = null;
				foreach (string sData in ActionData)
				{
					// "Index=3" yields 3 and "Text=abc" yields "abc"; a text containing ';' would
					// be split here and cut short.
					if (sData.StartsWith("Index"))
						iIndex  = int.Parse(sData.Substring("Index".Length + 1));
					if (sData.StartsWith("Text"))
						strItem = sData.Substring("Text".Length + 1);
				}

				// The index is tried first, and the text only overrides it when the item at that
				// index no longer carries the recorded text, or is gone, so a reordered or shorter
				// list still replays on the right item.
				if(iIndex != -1)	// List Index Based
				{
					item = iIndex < list_view.Items.Count ? list_view.Items[iIndex] : null;
					if( strItem != "" && (item == null || item.Text != strItem))
						item = GetListItemFromText(list_view, strItem);
				}
				else
					item = GetListItemFromText(list_view, strItem);

				if (item == null)
					return -1;

				item.EnsureVisible();
				// Only the icon portion is used, so the point lands on the item and not on its
				// subitem columns.
				Rectangle rect = list_view.GetItemRect(item.Index,ItemBoundsPortion.Icon);	
				// Rectangle is in client's coordinate system. 
				// Convert it to Screen's
				rect = list_view.RectangleToScreen(rect);
				// Just to make sure that the checkbox get checked 
				// when the returned coordinates are 
				// clicked. In the original rect, any point within the
				// original rect will cause a checkbox-check event.
				if (Action == ActionType.ACTION_CHECK || Action == ActionType.ACTION_UNCHECK)
				{
					// A zero-size rectangle 10 pixels left of the icon and 5 below its top places
					// the click on the checkbox; its center is that same point.
					rect = new Rectangle(rect.X - 10, rect.Y + 5 , 0, 0);
				
					// To guarantee that the playback succeeds, toggle the item if
					// necessary. 
					if((Action == ActionType.ACTION_CHECK && item.Checked) ||
						(Action == ActionType.ACTION_UNCHECK && !item.Checked)) 
					{
						// Toggling here first means the click made during playback flips the item
						// into the recorded state, e.g. a recorded check on an already checked
						// item is unchecked first and then checked by the click.
						item.Checked = !item.Checked;
					}
				}
				ptStart = ptEnd = ProxyUtils.GetRectCenterPoint(rect);
				return(1);
			}
			catch(Exception e)
			{
				Trace.Print("Exception occurred in ListViewProxy::GetPlaybackPoints() " + e.Message);
			}
			return(-1);
		}

		/// <summary>
		/// GetObjectData: Overrides BaseProxy::GetObjectData
		/// DataTest = 1 - Get the contents of the ListView in a tab delimited string form.
		/// </summary>
		/// <param name="DataTest"></param>
		/// <param name="Format"></param>
		/// <returns></returns>
		public override string GetObjectData(int DataTest, ref int Format)
		{
			// ObjectID not required by listview, so ignore the ObjectID
			// The DataTest type passed determines the information to be 
			// retrieved.
			String result = "";
			if (DataTest == ProxyUtils.ObjDataTestItems)
			{
				Format = ProxyUtils.FormatText;
				result = GetListViewItemsText(m_Ctrl as ListView);
			}
			return(result);
		}

		#region Helper Functions
		/// <summary>
		/// OnItemChecked: event handler for the item checked event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="EventArgs"></param>
		private void OnItemChecked(object sender, ItemCheckEventArgs EventArgs)
		{
			m_CheckState = EventArgs.NewValue;
		}

		/// <summary>
		/// GetListViewItemsText: Returns the items in a ListView control 
		/// in a tab delimited string form including the text in subitems.
		/// </summary>
		/// <param name="lv"></param>
		/// <returns></returns>
		private static string GetListViewItemsText(ListView lv)
		{
			// First line is the header: "Checked" when checkboxes show, then each column title,
			// each cell followed by a tab.
			string result = "";
			
			// Check if checkboxes are enabled and Add its title
			if (lv.CheckBoxes)
				result += "Checked" + '\t';

			// Add all the columns
			foreach (ColumnHeader c in lv.Columns)
				result += c.Text + '\t';
			result += "\r\n";

			// Iterate through all the Items and Column
			foreach (ListViewItem item in lv.Items)
			{
				if (lv.CheckBoxes) // Gets State
					result += item.Checked.ToString() + '\t';

				// Get Text in Columns
				foreach (ListViewItem.ListViewSubItem sitem in item.SubItems)
				{
					// SubItems include the item's own text as the first entry, so each row lines
					// up with the column headers.
					result += sitem.Text + '\t';
				}
				result += "\r\n";
			}

			return result;
		}		

		/// <summary>
		/// GetListItemFromText: From the text, find the item.
		/// </summary>
		/// <param name="lv"></param>
		/// <param name="ItemText"></param>
		/// <returns></returns>
		private ListViewItem GetListItemFromText(ListView lv, string ItemText)
		{
			try
			{
				// The first item with matching text wins; duplicates after it are never found.
				foreach (ListViewItem item in lv.Items)
				{
					if (item.Text == ItemText)
					return item;
				}
			}
			catch(Exception e)
			{
				Trace.Print("ListViewProxy::GetItemFromText(): Exception :" + e.Message);
			}
			return null;
		}
		#endregion

		private ItemCheckEventHandler m_ItemCheckHandler = null;
		private CheckState m_CheckState = CheckState.Indeterminate;

	}	// class ListViewProxy
	#endregion
}
