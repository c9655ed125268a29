using System;
using System.Drawing;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace dotNETSpy.Proxy
{
	// This class is created to serve as a container of
	// commonly needed functionality in the Proxy Classes.
	/// <summary>
	/// Utility class which contains static utility methods used by the Control Plugins
	/// </summary>
	[ComVisible(false)]
	public class ProxyUtils
	{
		public const int ObjDataTestItems = DataTestType.DATATEST_CONTENTS;

		// Row clicks that select, expand or collapse are recorded and replayed under these.
		public const int ActionClick = ActionType.ACTION_SELECT;
		public const int ActionDoubleClick = ActionType.ACTION_EXPAND;
		public const int ActionCollapse = ActionType.ACTION_COLLAPSE;

		// Object data formats: plain text, or a table whose first row holds the column names.
		public const int FormatText = 4;
		public const int FormatTable = (int)DataFormats.FORMAT_LIST_WITH_COL_HEADERS;

		public const string FieldSeperator = ObjectDataConstants.COL_SEPARATOR;
		public const string RecordSeperator = ObjectDataConstants.ROW_SEPARATOR;

		public const int Status_Success = Status.SUCCESS;

		public const string ACTION_STR_INDEX = ActionDataConstants.ACTPREFIX_INDEX;
		public const string ACTION_STR_TEXT = ActionDataConstants.ACTPREFIX_TEXT;

		/// <summary>
		/// Gets the center point of a rectangle based on its dimensions.
		/// </summary>
		/// <param name="rect"></param>
		/// <returns></returns>
		public static Point GetRectCenterPoint(Rectangle rect)
		{
			Point returnPoint = Point.Empty;
			// Integer division rounds down, e.g. Left 10 and Right 15 give X 12; a zero-size
			// rectangle returns its own corner.
			returnPoint.X = rect.Left + (rect.Right - rect.Left) / 2;
			returnPoint.Y = rect.Top  + (rect.Bottom - rect.Top) / 2;
			return returnPoint;
		}

		/// <summary>
		/// Checks whether the mouse flags 
		/// indicate any key was pressed.
		/// </summary>
		/// <param name="Flags"></param>
		/// <returns></returns>
		public static bool HasKeyState(int Flags)
		{
			// ALT, CTRL and SHIFT are the key bits tested on the mouse flags; SHIFT is the same
			// bit MonthCalendarProxy reads.
			if ((Flags & MouseConstants.MK_ALT) > 0)
				return true;
			if ((Flags & MouseConstants.MK_CONTROL) > 0)
				return true;
			if ((Flags & MouseConstants.MK_SHIFT) > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Generic purpose method for parsing an action data string.
		/// Assumptions: 
		/// 1) Action Strings are formatted as "Key=Val;Key1=Val1;...Keyn=Valn"
		/// 2) All the keys in a string are unique
		/// 3) It's assumed that there is no special formatting for getting the playback
		/// coordinates from a control's actual coordinates
		/// </summary>
		/// <param name="ActionData"></param>
		/// <returns></returns>
		public static StringDictionary ParseActionData(string ActionData)
		{
			StringDictionary RetSD = new StringDictionary();
			string actData = ActionData;
			int iEnd = 0;
			int iPos = -1;
			try
			{
				// Pairs are consumed from the front; a pair with no ';' ends the loop after being
				// added.
				while((iPos = actData.IndexOf("=")) != -1 && iEnd != -1)
				{
					iEnd = actData.IndexOf(";");
					// Values can't contain ";".
					// e.g. For Action Data: Index=3;Text=Child1,Level2
					string Key = actData.Substring(0,iPos);
					string Val = (iEnd != -1) ? actData.Substring(iPos+1,iEnd-iPos-1) : actData.Substring(iPos + 1);
				
					// StringDictionary.Add throws on a repeated key, and the catch then returns
					// the pairs read so far.
					RetSD.Add(Key,Val);
					actData = actData.Substring(iEnd+1);
				}	
			}
			catch(Exception) {}
			return RetSD;
		}
	} // ProxyUtils
}
