using System;
using System.Text;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Drawing;

namespace dotNETSpy.Proxy
{
	/// <summary>
	///  ToolBarProxy
	/// </summary>
	[ComVisible(false)]
	public class ToolBarProxy : BaseProxy
	{
		/// <summary>
		/// Attach : Overrides BaseProxy::Attach
		/// </summary>
		/// <param name="c"></param>
		public override void Attach(Control c)
		{
			base.Attach(c);
			
			Trace.Print("ToolBar::Attach called:" + c); 

			// Handle Drop-Down events
			if (c is ToolBar) 
			{
				m_ToolBar = c as ToolBar;
				// The drop-down event sets a flag that the next GetActionData reads, so a click on
				// the arrow part is recorded with Location=DropDown.
				m_ToolBar.ButtonDropDown += new ToolBarButtonClickEventHandler(OnToolBar_ButtonDropDown);
			}
		}

		/// <summary>
		/// Detach: Overrides BaseProxy::Detach
		/// </summary>
		public override void Detach()
		{
			// Call the base class to detach from events
			base.Detach();

			if (m_ToolBar != null)
				m_ToolBar.ButtonDropDown -= new ToolBarButtonClickEventHandler(OnToolBar_ButtonDropDown);
		}
				
		/// <summary>
		/// GetActionData: Overrides BaseProxy::GetActionData
		/// </summary>
		/// <param name="mi"></param>
		/// <param name="Action"></param>
		/// <returns></returns>
		public override string GetActionData(MouseInfo mi, ref int Action)
		{	
			string ActionToRet = string.Empty;
			Point pt = m_ToolBar.PointToClient(new Point(mi.xStart, mi.yStart));
			ToolBarButton tb = GetToolBarButton(pt);
			if ( tb == null)
			{
				return ActionToRet;
			}
		
			// Now we've the button rectangle, 
			ActionToRet = GetActionString(tb);
			Trace.Print("ActionData:" + ActionToRet);

			// The flag is cleared after each recorded click so a later plain click is not marked
			// as a drop-down click.
			m_bDropDownClicked = false; // Reset the drop-down flag
			return ActionToRet;
		}
		
		/// <summary>
		/// GetPlaybackPoint: Overrides BaseProxy::GetPlaybackPoint
		/// </summary>
		/// <param name="Actionstr"></param>
		/// <param name="ActionType"></param>
		/// <param name="ptStart"></param>
		/// <param name="ptEnd"></param>
		/// <returns></returns>
		public override int GetPlaybackPoints(String Actionstr, int ActionType, out Point ptStart, out Point ptEnd)
		{
			ptStart = ptEnd = Point.Empty;

			StringDictionary sData = ProxyUtils.ParseActionData(Actionstr);
			string strIndex = sData["Index"];
			int iIndex = (strIndex != null) ? Convert.ToInt32(strIndex) : -1;
			string strText = sData["Text"];

			string strToolTipText = sData["ToolTipText"];
			
			ToolBarButton toolBarBtn = null;
			// Lookup follows the same order the action string was built in: text, then tooltip,
			// then the index among blank buttons.
			if (strText != null)
				toolBarBtn = GetToolBarButtonByText(strText, iIndex);
			else if (strToolTipText != null)
				toolBarBtn = GetToolBarButtonByToolTipText(strToolTipText, iIndex);
			else
				// Find the button by Actionstr index 
				toolBarBtn = GetToolBarButtonByIndex(iIndex);

			if (toolBarBtn != null)
			{	
				// Change the return coordingates based on the location
				Rectangle rect = m_ToolBar.RectangleToScreen(toolBarBtn.Rectangle);
				if (sData["Location"] == DROPDOWN_BTN_LOCATION)
				{
					// The arrow part is taken as the right 15 pixels of the button.
					int wDropDown = 15;
					rect = new Rectangle(rect.Right - wDropDown, rect.Y, wDropDown, rect.Height );
				}
				ptStart = ptEnd = ProxyUtils.GetRectCenterPoint(rect);
				return(1);
			}
			return -1;
		}

		/// <summary>
		/// RegisterDataTests: Overrides BaseProxy::RegisterDataTests
		/// </summary>
		/// <param name="DataTests"></param>
		/// <returns></returns>
		public override int RegisterDataTests(out object[] DataTests)
		{
			// Registering default data test
			DataTests = new object[1];
			DataTests[0] = new DataTest(DataTestType.DATATEST_CONTENTS, DATATEST_NAME, DATATEST_DESCRIPTION, true);
			return(1);
		}
		
		/// <summary>
		/// GetObjectData: Overrides BaseProxy::GetObjectData
		/// DataTest = 1 - Get the contents of the ToolBar as formatted string.
		/// </summary>
		/// <param name="DataTest"></param>
		/// <param name="Format"></param>
		/// <returns></returns>
		public override string GetObjectData(int DataTest, ref int Format)
		{	
			Trace.Print("GetObjectData called:" + DataTest);
			StringBuilder sb = new StringBuilder();
			if (DataTest == DataTestType.DATATEST_CONTENTS)
			{
				// One button per line
				foreach (ToolBarButton tbBtn in m_ToolBar.Buttons)
				{
					if (sb.Length == 0)
						sb.Append(tbBtn.ToString());
					else
						sb.Append("\r\n").Append(tbBtn.ToString());
				}
			}	
			Trace.Print("ObjectData:" + sb.ToString());
			return sb.ToString();
		}
		
		#region HelperFunctions
		/// <summary>
		/// GetActionString: Gets the ActionData portion based on how the button
		/// in the toolbar could be uniquely located. It's index w.r.t. the Toolbar object.
		/// Let's say we've two buttons which have empty string as their tooltips or text,
		/// then their index is held as part of the Action String.
		/// </summary>
		/// <param name="ToolBtn"></param>
		/// <returns></returns>
		private string GetActionString(ToolBarButton ToolBtn)
		{
			StringBuilder sbActionString = new StringBuilder();

			// Index w.r.t. text may be used to uniquely locate the button
			int iIndex = -1;
			if (ToolBtn.Text != null && ToolBtn.Text != string.Empty)
			{
				sbActionString.Append("Text").Append("=").Append(ToolBtn.Text);
				iIndex = GetIndex(ToolBtn, false); // false denotes using text 
				// Index 0 is omitted, so a string without Index means the first button with that
				// text; GetToolBarButtonByText then takes the first match.
				if (iIndex > 0)
					sbActionString.Append(";").Append("Index").Append("=").Append(iIndex);
			}

			// Index w.r.t. ToolTipText may be used to uniquely identify 
			// the button
			string strToolTipText = ToolBtn.ToolTipText;
			// Tooltip text is used only when the button has no text.
			if (sbActionString.Length == 0 && strToolTipText != null 
				&& strToolTipText != string.Empty)
			{
				sbActionString.Append("ToolTipText").Append("=").Append(strToolTipText);
				iIndex = GetIndex(ToolBtn, true); // true denotes using tooltip texts
				if (iIndex > 0)
					sbActionString.Append(";").Append("Index").Append("=").Append(iIndex);
		
			}

			// Index w.r.t. not having the text property and tooltiptext 
			// will be used to uniquely identify the button.
			if (sbActionString.Length == 0)
			{
				iIndex = GetIndex(ToolBtn);
				sbActionString.Append("Index").Append("=").Append(iIndex);
			}
			if (m_bDropDownClicked)
				sbActionString.Append(";").Append("Location").Append("=").Append(DROPDOWN_BTN_LOCATION);
			return sbActionString.ToString();
		}

		/// <summary>
		/// GetIndex: Gets the index of the toolbarbutton given the toolbarbutton object
		/// by checking against the ToolTipText or the Text
		/// </summary>
		/// <param name="ToolBtn"></param>
		/// <param name="bUseToolTip"></param>
		/// <returns></returns>
		private int GetIndex(ToolBarButton ToolBtn, bool bUseToolTip)
		{
			int iIndex = -1;
			bool bChk;
			foreach (ToolBarButton tb in m_ToolBar.Buttons)
			{
				// Counts matching buttons up to and including ToolBtn, giving its 0-based position
				// among buttons sharing its text or tooltip.
				bChk = bUseToolTip ? (ToolBtn.ToolTipText == tb.ToolTipText) : 
					(ToolBtn.Text == tb.Text);
				if (bChk)
				{
					iIndex++;
					if (ToolBtn == tb)
						break;
				}
			}
			return iIndex;
		}

		/// <summary>
		/// GetIndex: Gets the index of the toolbarbutton given the toolbarbutton object
		/// by checking against the ToolTipText and Text property returning positive
		/// index only if both text and tooltiptext are empty string.
		/// </summary>
		/// <param name="ToolBtn"></param>
		/// <returns></returns>
		private int GetIndex(ToolBarButton ToolBtn)
		{
			int iIndex = -1;
			bool bChk;
			foreach (ToolBarButton tb in m_ToolBar.Buttons)
			{
				// Every term must be empty, so a button with any text or tooltip gets -1 and only
				// blank buttons are counted.
				bChk = ((ToolBtn.Text == string.Empty) && 
					(ToolBtn.ToolTipText == string.Empty) && 
					(tb.Text == string.Empty) && 
					(tb.ToolTipText == string.Empty));
				if (bChk)
				{
					iIndex++;
					if (ToolBtn == tb)
						break;
				}
			}
			return iIndex;
		}
		
		/// <summary>
		/// GetToolBarButtonByText: Gets the particular ToolBar button given the text and index.
		/// The index is used to uniquely locate the toolbarbutton so that it's possibe to 
		/// find out the tooltip of the button by passing the index of the button.
		/// </summary>
		/// <param name="Text"></param>
		/// <param name="Index"></param>
		/// <returns></returns>
		private ToolBarButton GetToolBarButtonByText(string Text, int Index)
		{
			int iIndex = 0;
			foreach (ToolBarButton tb in m_ToolBar.Buttons)
			{
				// With Index -1 the first match is returned; otherwise the counter rises only on
				// matches, so Index picks the nth same-text button, counting from 0.
				if (tb.Text == Text && !(Index != -1 && iIndex++ != Index))
					return (tb);
			}
			return null;
		}

		/// <summary>
		/// GetToolBarButtonByToolTipText: Gets the particular ToolBar button given 
		/// the text and index. The index is used to uniquely locate the toolbarbutton 
		/// so that it's possibe to find out the text of the button by passing the index 
		/// of the button.
		/// </summary>
		/// <param name="ToolTipText"></param>
		/// <param name="Index"></param>
		/// <returns></returns>
		private ToolBarButton GetToolBarButtonByToolTipText(string ToolTipText, int Index)
		{
			int iIndex = 0;
			foreach (ToolBarButton tb in m_ToolBar.Buttons)
			{
				if (tb.ToolTipText == ToolTipText && !(Index != -1 && iIndex++ != Index))
					return (tb);
			}
			return null;
		}

		/// <summary>
		/// GetToolBarButtonByIndex: Gets the particular ToolBar button which 
		/// has text and tooltext empty at a particular index.
		/// </summary>
		/// <param name="Index"></param>
		/// <returns></returns>
		private ToolBarButton GetToolBarButtonByIndex(int Index)
		{
			int iIndex = 0;
			foreach (ToolBarButton tb in m_ToolBar.Buttons)
			{
				if ((tb.Text == string.Empty) && (tb.ToolTipText == string.Empty)
					&& !(Index != -1 && iIndex++ != Index))
					return (tb);
			}
			return null;
		}

		/// <summary>
		/// GetToolBarButton: The toolbarbutton pointer passed as a notification is not
		/// valid if we have to use it for coordinate calculations.
		/// So use the coordinate info to get the actual button using a rectangle coordinate
		/// system.
		/// </summary>
		/// <param name="Pt"></param>
		/// <returns></returns>
		private ToolBarButton GetToolBarButton(Point Pt)
		{
			foreach (ToolBarButton tb in m_ToolBar.Buttons)
			{
				// Point is in toolbar client coordinates, the same system as
				// ToolBarButton.Rectangle.
				if (tb.Rectangle.Contains(Pt))
					return tb;
			}
			return null;
		}
		#endregion

		/// <summary>
		/// OnToolBar_ButtonDropDown
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnToolBar_ButtonDropDown(object sender, ToolBarButtonClickEventArgs e)
		{
			m_bDropDownClicked = true;
		}

		#region Members
		private ToolBar m_ToolBar = null;
		private bool m_bDropDownClicked = false;
		private const string DROPDOWN_BTN_LOCATION = "DropDown";
		private const string DATATEST_NAME = "Contents";
		private const string DATATEST_DESCRIPTION = "All ToolBar Buttons";
		#endregion
	} // ToolBarProxy	
}
