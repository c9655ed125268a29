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
			// Only actions 1400 to 1413 are handled; any other returns -1 untouched.
			if (ActionType < 1400 || ActionType > 1413)
				return -1;
			
			ScrollBar sb = null;
			if (m_Ctrl is ScrollBar)
				sb = m_Ctrl as ScrollBar;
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
				case 1409:
					iValue = iScrollValue;
					break;
				case 1408:
					iValue = iScrollValue;
					break;
				case 1400:
				case 1402:
					iValue -= sb.SmallChange;
					break;

				case 1401:
				case 1403:
					iValue += sb.SmallChange;
					break;

				case 1404:
				case 1406:
					iValue -= sb.LargeChange;
					break;

				case 1405:
				case 1407:
					iValue += sb.LargeChange;
					break;
				
				case 1410:
				case 1411:
					iValue = sb.Minimum;
					break;

				case 1412:
				case 1413:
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
