using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace dotNETSpy.Proxy
{
	/// <summary>
	/// ScrollBarProxy: Proxies both VScrollBar thru HScrollbar as well.
	/// </summary>
	[ComVisible(false)]
	public class ScrollBarProxy : BaseProxy
	{
		/// <summary>
		/// PlaybackAction: Overrides BaseProxy::PlaybackAction
		/// </summary>
		/// <param name="Actionstr"></param>
		/// <param name="ActionType"></param>
		/// <returns></returns>
		public override int PlaybackAction(String Actionstr, int ActionType)
		{
			// Only the scroll actions, LINEUP to RIGHT, are handled; any other returns -1 untouched.
			if (ActionType < ScrollConstants.SCROLLACTION_LINEUP || ActionType > ScrollConstants.SCROLLACTION_RIGHT)
				return -1;
			
			ScrollBar sb = m_Ctrl as ScrollBar;
			if (sb == null)
				return -1;
  
			int iScrollValue = 0;
			// Get the scrollvalue from the action string
			try
			{
				// A missing or unparsable "Position=" leaves the value at 0, which is then clamped
				// to the range.
				iScrollValue = int.Parse(Actionstr.Substring("Position".Length + 1));
			}
			catch(Exception) {}
			
			int iValue = sb.Value;
				
			// When Scrollbar Min & Max are equal, scroll value returns negative. Windows 
			// uses a 32 bit signed integer for storing the scroll value. sending a negative 
			// value has a weird effect.
			if (iScrollValue > sb.Maximum)
				iScrollValue -= 65536;

			switch (ActionType)
			{
				case ScrollConstants.SCROLLACTION_VERTSCROLLTO:
					iValue = iScrollValue;
					break;
				case ScrollConstants.SCROLLACTION_HORIZSCROLLTO:
					iValue = iScrollValue;
					break;
				case ScrollConstants.SCROLLACTION_LINEUP:
				case ScrollConstants.SCROLLACTION_LINELEFT:
					iValue -= sb.SmallChange;
					break;

				case ScrollConstants.SCROLLACTION_LINEDOWN:
				case ScrollConstants.SCROLLACTION_LINERIGHT:
					iValue += sb.SmallChange;
					break;

				case ScrollConstants.SCROLLACTION_PAGEUP:
				case ScrollConstants.SCROLLACTION_PAGELEFT:
					iValue -= sb.LargeChange;
					break;

				case ScrollConstants.SCROLLACTION_PAGEDOWN:
				case ScrollConstants.SCROLLACTION_PAGERIGHT:
					iValue += sb.LargeChange;
					break;
				
				case ScrollConstants.SCROLLACTION_TOP:
				case ScrollConstants.SCROLLACTION_LEFT:
					iValue = sb.Minimum;
					break;

				case ScrollConstants.SCROLLACTION_BOTTOM:
				case ScrollConstants.SCROLLACTION_RIGHT:
					iValue = sb.Maximum;
					break;
				
			}
			// The value is clamped to Minimum..Maximum because setting ScrollBar.Value outside
			// that range throws.
			iValue = (iValue < 0 && sb.Minimum >= 0) ? 0 : iValue;
			if (iValue < sb.Minimum)
				iValue = sb.Minimum;
			if (iValue > sb.Maximum)
				iValue = sb.Maximum;
			sb.Value = iValue;
			return(1);
		}
	}
}
