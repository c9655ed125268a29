using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace dotNETSpy.Proxy
{
	/// <summary>
	///  TrackBarProxy
	/// </summary>
	[ComVisible(false)]
    public partial class TrackBarProxy : BaseProxy
	{
		/// <summary>
		/// Attach : Overrides BaseProxy::Attach
		/// </summary>
		/// <param name="c"></param>
		public override void Attach(Control c)
		{
			base.Attach(c);

			m_TrackBar = c as TrackBar;
			// m_PrevValue holds the value before the next click, so a click can be read as a page
			// up or down by comparing it with the new value.
			m_PrevValue = m_TrackBar.Value;
		}

		/// <summary>
		/// GetActionData: Overrides BaseProxy::GetActionData
		/// </summary>
		/// <param name="mi"></param>
		/// <param name="Action"></param>
		/// <returns></returns>
		public override string GetActionData(MouseInfo mi, ref int Action)
		{	
			Trace.Print("TrackBarProxy::GetActionData called:" + mi.mouseAction);
			
			switch(mi.mouseAction)
			{
				case ActionType.ACTION_MOUSEDRAG:
				Action = (m_TrackBar.Orientation == Orientation.Horizontal) ? ScrollConstants.SCROLLACTION_HORIZSCROLLTO : ScrollConstants.SCROLLACTION_VERTSCROLLTO;
				break;
				case MouseInfo.MOUSE_ACTION_NORMAL:
					// Equal values leave Action as it was passed in.
					if (m_PrevValue > m_TrackBar.Value)
						Action = (m_TrackBar.Orientation == Orientation.Horizontal) ? ScrollConstants.SCROLLACTION_PAGELEFT : ScrollConstants.SCROLLACTION_PAGEDOWN;
					else if(m_PrevValue < m_TrackBar.Value)
						Action = (m_TrackBar.Orientation == Orientation.Horizontal) ? ScrollConstants.SCROLLACTION_PAGERIGHT : ScrollConstants.SCROLLACTION_PAGEUP;
					break;
			}

			m_PrevValue = m_TrackBar.Value;
			return (string.Format("{0}={1}","Position",m_TrackBar.Value));
		}
		
		/// <summary>
		/// GetPlaybackPoint: Overrides BaseProxy::GetPlaybackPoint
		/// </summary>
		/// <param name="Actionstr"></param>
		/// <param name="ActionType"></param>
		/// <param name="ptStart"></param>
		/// <param name="ptEnd"></param>
		/// <returns></returns>
		public override int GetPlaybackPoints(String Actionstr, int ActionType, out System.Drawing.Point ptStart, out System.Drawing.Point ptEnd)
		{
			ptStart = ptEnd = Point.Empty;
			int iTrackerPos = 0;
			try
			{
				iTrackerPos = int.Parse(Actionstr.Substring("Position".Length + 1));
			}
			catch(Exception) {}
			
			// Set the physical statue of the control
			m_TrackBar.Value = iTrackerPos;

			Rectangle trackRect = Rectangle.Empty;
			GetThumbRect(out trackRect);
			trackRect = m_TrackBar.RectangleToScreen(trackRect);
			ptStart = ptEnd = ProxyUtils.GetRectCenterPoint(trackRect); 
            return 1;
		}
		
		/// <summary>
		/// Asks the trackbar for its thumb rectangle, in client coordinates.
		/// </summary>
		private void GetThumbRect(out Rectangle rect)
		{
			RECT rc;
			SendMessage(m_TrackBar.Handle, TBM_GETTHUMBRECT, 0, out rc);
			rect = Rectangle.FromLTRB(rc.Left, rc.Top, rc.Right, rc.Bottom);
		}

		#region Win32Calls
		// For getting the rectangle from the window handle of the tracker bar
		private const int WM_USER = 0x400;
		/// <summary>
		/// TBM_GETTHUMBRECT is WM_USER + 25, asking the trackbar for its thumb rectangle in client
		/// coordinates.
		/// </summary>
		private const int TBM_GETTHUMBRECT = WM_USER + 25;

		/// <summary>
		/// Sequential layout matches the Win32 RECT the message fills.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct RECT 
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		private static extern bool SendMessage(
			System.IntPtr hWnd, // handle to destination window 
			uint msg,  // message 
			uint wParam, // first message parameter 
			out RECT outRectangle  // second message parameter 
		);
		#endregion

		#region Control Specific Members
		protected TrackBar m_TrackBar = null;
		private int m_PrevValue = -1;
		#endregion
	}
}
