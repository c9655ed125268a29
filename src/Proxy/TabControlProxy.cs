using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace dotNETSpy.Proxy
{
	#region TabControlProxy
	/// <summary>
	/// TabControlProxy: Records and plays back tab selections.
	/// </summary>
	[ComVisible(false)]
	public class TabControlProxy : BaseProxy
	{
		/// <summary>
		/// GetActionData: Overrides BaseProxy::GetActionData
		/// </summary>
		/// <param name="mi"></param>
		/// <param name="Action"></param>
		/// <returns></returns>
		public override string GetActionData(MouseInfo mi,ref int Action)
		{	
			// The tab is read after the click has selected it, so SelectedIndex is already the
			// clicked tab.
			if (mi.mouseAction == MouseInfo.MOUSE_ACTION_NORMAL)
				Action = ActionType.ACTION_SELECT;

			TabControl tabctrl = m_Ctrl as TabControl;
			if (tabctrl == null)
				return "";

			string ActionToRet = "Index=" + tabctrl.SelectedIndex;
			// store text too!
			if (tabctrl.SelectedTab.Text != "")
				ActionToRet += ";Text=" + tabctrl.SelectedTab.Text;
			
			// Special provision for shift/ctrl-like clicks so that they
			// will be discarded.
			if (ProxyUtils.HasKeyState(mi.buttonFlags))
				Action = ActionType.ACTION_DEFAULT;
			return ActionToRet;
		}
	
	
		/// <summary>
		/// GetPlaybackPoint: Overrides BaseProxy::GetPlaybackPoint
		/// </summary>
		/// <param name="ActionStr"></param>
		/// <param name="ActionType"></param>
		/// <param name="ptStart"></param>
		/// <param name="ptEnd"></param>
		/// <returns></returns>
		public override int GetPlaybackPoints(String ActionStr, int ActionType, out Point ptStart, out Point ptEnd)
		{
			ptStart = ptEnd = Point.Empty;
		
			TabControl tabctrl = m_Ctrl as TabControl;
			if (tabctrl == null)
				return -1;

			int iIndex = -1;
			string strItem = "";
			string[] ActionData = ActionStr.Split(';');
			foreach (string sData in ActionData)
			{
				// The index is preferred over the text.
				if(sData.StartsWith("Index"))
				{
					iIndex  = int.Parse(sData.Substring("Index".Length + 1));
					// The index wins, so a Text part after it is never read.
					break;
				}
				if(sData.StartsWith("Text"))
					strItem = sData.Substring("Text".Length + 1);
			}
			
			if (iIndex == -1) 
			{
				// tried using IndexOf(strItem), but didn't work
				iIndex = 0;
				// If no page matches, iIndex ends at the page count, and GetTabRect throws for it.
				foreach (TabPage page in tabctrl.TabPages)
				{
					if (page.Text == strItem)
						break;
					iIndex++;
				}
			}
			Rectangle rectTab = tabctrl.RectangleToScreen(tabctrl.GetTabRect(iIndex));
			ptStart = ptEnd = ProxyUtils.GetRectCenterPoint(rectTab);
            return 1;
		}

		/// <summary>
		/// GetObjectData: Overrides BaseProxy::GetObjectData
		/// DataTest = 1 - Get the contents of the Tabcontrol as text.
		/// </summary>
		/// <param name="DataTest"></param>
		/// <param name="Format"></param>
		/// <returns></returns>
		public override string GetObjectData(int DataTest, ref int Format)
		{
			TabControl tabctrl = m_Ctrl as TabControl;
			if (tabctrl == null)
				return "";

			string info = "";
			try
			{
				if (DataTest == ProxyUtils.ObjDataTestItems)
				{
					foreach (TabPage ctrlPage in tabctrl.TabPages)
					{
						// Pages without a Name are listed by their position instead.
						if (ctrlPage.Name != "")
							info += ctrlPage.Name + "\r\n";
						else
							info += "Index=" + tabctrl.TabPages.IndexOf(ctrlPage) + "\r\n";
					}
				}
			}
			catch(Exception e)
			{
				Trace.Print("Exception during default object data: " + e.Message);
			}
			return(info);
		}

	}
	#endregion
}
