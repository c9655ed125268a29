using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace dotNETSpy.Proxy
{

	/// <summary>
	/// Week days numbered from Monday, named as DayOfWeek's names in capitals.
	/// </summary>
	[ComVisible(false)]
	public enum WeekDays
	{
		MONDAY = 1,
		TUESDAY,
		WEDNESDAY,
		THURSDAY,
		FRIDAY,
		SATURDAY,
		SUNDAY
	}

	#region MonthCalendarProxy
	/// <summary>
	/// Summary description for MonthCalendarProxy.
	/// </summary>
	[ComVisible(false)]
	public class MonthCalendarProxy : BaseProxy
	{
		// We need to do the calculations beginning from 
		// 0, whereas Monday=1, Tuesday=2... and so on.
		// In order to transform the result as WeekDays data we define a 
		// enumeration and use that while calculating.

		/// <summary>
		/// GetActionData: Overrides BaseProxy::GetActionData
		/// </summary>
		/// <param name="mi"></param>
		/// <param name="Action"></param>
		/// <returns></returns>
		public override string GetActionData(MouseInfo mi, ref int Action)
		{
			string ActionToRet = "";
		
			// Action data format:
			//   StartDate=<Date>                  for a single date
			//   StartDate=<Date>;EndDate=<Date>   for a date range or a shift-click
			
			MonthCalendar cldr = m_Ctrl as MonthCalendar;
			if (cldr == null)
				return ActionToRet;

			// Only a single-month view is recorded; with several months the click position cannot
			// be tied to one month's grid.
			Size calsize = cldr.CalendarDimensions;
			if (calsize.Width > 1 || calsize.Height > 1)
				return ActionToRet;

			Point pt = m_Ctrl.PointToClient(new Point(mi.xStart , mi.yStart));
			MonthCalendar.HitTestInfo hti = cldr.HitTest(pt);
			if (hti.HitArea == MonthCalendar.HitArea.Date)
			{
				DateTime StartDate = cldr.SelectionStart;
				DateTime EndDate = cldr.SelectionEnd;
				ActionToRet = "StartDate=" + StartDate.ToShortDateString();
				// The shift flag is also tested in ProxyUtils.HasKeyState, so a shift-click
				// records an EndDate even when start and end are equal.
				if (StartDate != EndDate || (mi.buttonFlags & MouseConstants.MK_SHIFT) > 0)
				{
					ActionToRet += ";EndDate=" + EndDate.ToShortDateString();
				}
			}
			return ActionToRet;
		}

		/// <summary>
		/// GetPlaybackPoints: Overrides BaseProxy::GetPlaybackPoints
		/// </summary>
		/// <param name="actionstr"></param>
		/// <param name="Action"></param>
		/// <param name="ptStart"></param>
		/// <param name="ptEnd"></param>
		/// <returns></returns>
		public override int GetPlaybackPoints(String actionstr, int Action, out Point ptStart, out Point ptEnd)
		{
			ptStart = ptEnd = Point.Empty;
			MonthCalendar cldr = m_Ctrl as MonthCalendar;
			if (cldr == null)
				return -1;

			// Rows 
			// Row 0 = Day-Name Labels row 
			// Row 1 = First Week, Row 2 = Second Week
			// Row 3 = Third Week, Row 4 = Fourth Week
			// Row 5 = Fifth Week, Row 6 = Sixth Week
			//
			//	Columns
			//Col0 Col1  Col2 Col3 Col4 Col5 Col6 Col7 Col8
			//
			//     MON  TUE  WED  THU  FRI  SAT  SUN
			//   W1 X    X    X    X    X    X    X
			//   W2 X    X    X    X    X    X    X
			//   W3 X    X    X    X    X    X    X
			//   W4 X    X    X    X    X    X    X
			//   W5 X    X    X    X    X    X    X
			//   W6 X    X    X    X    X    X    X

			// Ex: Showing 31 days
			//      1   2   3   4   5   6   7
			// W1  30  31  1   2   3   4   5     7
			// W2  6   7   8   9   10  11  12    14
			// W3  13  14  15  16  17  18  19    21
			// W4  20  21  22  23  24  25  26    28
			// W5  27  28  29  30  31  1   2     5

			// However, the view may change, so a date which was showing in row 1/row 2
			// might not be shown at all.

			System.Windows.Forms.SelectionRange dtrange = cldr.GetDisplayRange(true);

			// Days covered by the visible grid, e.g. 30 Mar to 5 May gives 36 days, so the height
			// is divided into 37 parts.
			TimeSpan tschk = dtrange.End.Subtract((dtrange.Start).Date);

			// Calculate the boundaries
			int RowHeight = (cldr.Height / (tschk.Days+1)) + 1;
			int ColWidth = 7;
			if (cldr.ShowWeekNumbers)
				ColWidth += 2;
			// Seven day columns, or nine with week numbers, set the column step.
			int TotalWidth = cldr.Width / ColWidth - 5;
	
			int TotalHeight = cldr.Height / (RowHeight+2) - 5;
			
			DateTime dtStart,dtEnd;
			dtStart = dtEnd = DateTime.MinValue;
			SplitDates(actionstr, out dtStart, out dtEnd);
		
			// Date ranges are not located by coordinates
			if (dtEnd != DateTime.MinValue)
				return -1;

			int clickRow = -1, clickCol = -1;
			CalcRowColFromDate(dtStart, out clickRow, out clickCol);
			if (clickRow == -1 && clickCol == -1)
				return -1;

			// Convert from window coordinates to our coordinates
			clickRow += 3;
			if(cldr.ShowWeekNumbers)
				clickCol += 2;

			Rectangle relativeRect = cldr.RectangleToScreen(cldr.ClientRectangle); 
			Rectangle clickRect = new Rectangle(relativeRect.X + clickCol * TotalWidth, relativeRect.Y + clickRow * TotalHeight, 10,5);
		
            ptStart = ptEnd = ProxyUtils.GetRectCenterPoint(clickRect);

			// The computed point is only a guess from fixed proportions, so it is checked by
			// hit-testing and rejected unless it lands on the recorded date.
			MonthCalendar.HitTestInfo hti = cldr.HitTest(m_Ctrl.PointToClient(ptStart));
			if (hti.HitArea == MonthCalendar.HitArea.Date && hti.Time == dtStart)
			{
				return(1);
			}
			else
			{
				ptStart = ptEnd = Point.Empty;
				return -1;
			}
		}

		/// <summary>
		/// PlaybackAction: Overrides BaseProxy::PlaybackAction
		/// </summary>
		/// <param name="Actionstr"></param>
		/// <param name="ActionType"></param>
		/// <returns></returns>
		public override int PlaybackAction(String Actionstr, int ActionType)
		{
			DateTime dtStart,dtEnd;
			dtStart = dtEnd = DateTime.MinValue;
			try
			{
				SplitDates(Actionstr, out dtStart, out dtEnd);
			
              
				// SplitDates leaves MinValue for a missing date, and for both on an unparsable one,
				// so this means the string held no usable date.
				if (dtStart == DateTime.MinValue &&  dtEnd == DateTime.MinValue)
					return -1;

				SelectionRange dts = new SelectionRange();
				dts.Start = dts.End = dtStart;
				if (dtEnd != DateTime.MinValue)
					dts.End = dtEnd;
				
				MonthCalendar cldr = m_Ctrl as MonthCalendar;
				cldr.SelectionRange = dts;
			}
			catch(Exception e)
			{
				Trace.Print("MonthCalendarProxy:: PlaybackAction(). Exception " + e.Message);
                return -1;
			}
            return 1;
		}
		
		/// <summary>
		/// GetObjectData: Overrides BaseProxy::GetObjectData
		/// DataTest = 1 - Get the selected date range of the MonthCalendar as text.
		/// </summary>
		/// <param name="DataTest"></param>
		/// <param name="Format"></param>
		/// <returns></returns>
		public override string GetObjectData(int DataTest, ref int Format)
		{
			string ret = "";
			if (DataTest != ProxyUtils.ObjDataTestItems)
				return ret;

			MonthCalendar cldr = m_Ctrl as MonthCalendar;
			if (cldr == null)
				return ret;

			string DateStart = cldr.SelectionStart.ToShortDateString();
			string DateEnd = cldr.SelectionEnd.ToShortDateString();
			ret = DateStart;
			// A single-day selection is reported as one date, a range as "start-end".
			if (DateStart != DateEnd)
				ret += "-" + DateEnd;
			return ret;
		}

		#region HelperFunctions
		// Find out the row and col (starting from 0 as index value) in the control's coordinate system
		// from a given datetime.
		private void CalcRowColFromDate(DateTime dt, out int row, out int col)
		{
			row = col = -1;
	
			// First, Row 1 (i.e. the second row since Daynames are in 0th row) 
			// We don't handle the scrolled weeks now
			// Find the day.
			object objWeekDay = Enum.Parse(typeof(WeekDays),dt.DayOfWeek.ToString(), true);
			
			// COl 
			col = (int)(WeekDays)objWeekDay;

			row = 1;	// Initial row value
		
			// Find 1st day of current month
			DateTime StartDate = new DateTime(dt.Year, dt.Month, 1);
				
			objWeekDay	= Enum.Parse(typeof(WeekDays),StartDate.DayOfWeek.ToString(), true);
			int FirstDayNum = (int)(WeekDays)objWeekDay;

			// loopcnt is the last day of the first week; each further week adds 7 and one row.
			// E.g. a month starting on value 3 ends its first week on day 5, so day 12 lands in
			// row 2.
			int loopcnt = 7 - FirstDayNum + 1;
			while (loopcnt < dt.Day)
			{
				loopcnt += 7;
				row ++;
			}

			// A month starting on MONDAY gets one extra row, matching a calendar that shows a full
			// leading week from the previous month.
			if (FirstDayNum == (int)(WeekDays.MONDAY))
				row ++;
		}

		private void SplitDates(String Actionstr, out DateTime StartDate, out DateTime EndDate)
		{
			StartDate = EndDate = DateTime.MinValue;
			string[] dates = Actionstr.Split(';');
			try
			{
				foreach (string date in dates)
				{
					// On a parse failure both dates are set back to MinValue.
					if(date.StartsWith("StartDate"))
						StartDate = DateTime.Parse(date.Substring("StartDate".Length + 1));
					if(date.StartsWith("EndDate"))
						EndDate = DateTime.Parse(date.Substring("EndDate".Length + 1));
				}
			}
			catch(Exception e)
			{
				Trace.Print("Exception " + e.Message);
				StartDate = EndDate = DateTime.MinValue;
			}
		}
		#endregion
	}
	#endregion

}
