using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;

namespace dotNETSpy.Proxy
{
	[ComVisible(false)]
	public class DataGridProxy : BaseProxy
	{
		// Custom Data Tests
		const int DATATEST_VISIBLE_DATA = 5; 

		// Reflection Variables
		const string FIELD_BACKBTN_RECT			= "backButtonRect";
		const string FIELD_PARENT_DETAILSBTN_RECT = "downButtonRect";
		const string PROP_DATAGRID_CAPTION		= "Caption";

		const string BACK_BTN					= "BackButton";
		const string PARENT_DETAILS_BTN			= "ParentDetailsButton";

		// protected variables
		protected DataGrid m_dg = null;
		private bool m_bNavigated;

		// Summary:
		//		parent proxy overriden function invoked to attach a proxy to a datagrid control
		//	Input:
		//		c - Control instance to which this proxy is to be attached to
		public override void Attach(Control c)
		{
			base.Attach (c);
			
			m_dg = c as DataGrid;
			// The cast is not checked, so attaching a non-DataGrid control throws here; Detach
			// must run later to drop this handler and release the proxy.
			m_dg.Navigate += new NavigateEventHandler(this.OnNavigate);
		}
		
		// Summary:
		//		parent proxy overriden function invoked to detach proxy from its control
		public override void Detach()
		{
			base.Detach ();
			m_dg.Navigate -= new NavigateEventHandler(this.OnNavigate);

		}
		
		public override int RegisterDataTests([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] out object[] DataTests)
		{
			DataTests = null;
			if (m_dg == null)
				return -1;

			// The visible data test is offered only when the grid is bound to a named member,
			// since that name selects the table read in GetObjectData.
			if (m_dg.DataMember != "")
			{
				DataTests = new object[1];
				DataTests[0] = new DataTest(DATATEST_VISIBLE_DATA, "Visible Data", "Displays the data without any relations", true);
				return 1;
			}

			return -1;
		}

		// Summary:
		//		Parent proxy function over-ridden by derived classes that fetches the action
		//		data based on the hit-test results of the datagrid object
		//	Input:
		//		mi - Mouse Info structure containing the mouse position and data
		//	Output:
		//		Action  - Type of action the mouse generated
		//	Returns:
		//		Action Data for the corresponding position
		public override string GetActionData(MouseInfo mi, ref int Action)
		{
			// Find Current Cell, 
			DataGridCell dgcCurrent = m_dg.CurrentCell;
			
			// if the location is within the grid
			// Perform HitTest
			Point ClientPoint = m_dg.PointToClient(new Point(mi.xStart, mi.yStart));
			DataGrid.HitTestInfo hti = m_dg.HitTest(ClientPoint);
			// Rows are written one-based, e.g. hit row 0 is recorded as "Row=1"; playback
			// subtracts one again. A hit outside any row gives "Row=0".
			string ActionStr = "Row=" + (hti.Row + 1);

			Trace.Print("GetActionData:HitTestType:" + hti.Type + " cell:" + dgcCurrent);

			// if navigated
			//	then MouseClick was actually performed 
			//	on the datagrid when navigation happened so no action data is returned
			if (m_bNavigated)
			{
				ActionStr = string.Empty;
			}
			else
				// if (HitTestType == Cell) , validate the actionstr as its happened some times that row info is filled in but it should not
				// never get set for back/ParentDetails Button
				if(hti.Type == DataGrid.HitTestType.Cell)
				{
					dgcCurrent = m_dg.CurrentCell;
					// The column comes from CurrentCell, which the click has already moved, rather
					// than from the hit test.
					ActionStr += ";Col=" + (dgcCurrent.ColumnNumber + 1);
				}
				else
					if ((hti.Row > -1) && m_dg.IsExpanded(hti.Row) )
					Action = ProxyUtils.ActionDoubleClick;
			else
				if ( (hti.Row > -1) && m_dg.IsSelected(hti.Row))
				Action = ProxyUtils.ActionClick;
			else
				if ( hti.Type == DataGrid.HitTestType.ColumnHeader)
			{
				Action = ProxyUtils.ActionClick;
				ActionStr = "Col=" + (hti.Column + 1);
			}
			else
				//	Let this proxy return the Caption related action data where there is no row/col
				if ( hti.Type == DataGrid.HitTestType.Caption)
				ActionStr = GetActionDataForCaption(mi, ref Action);
			else
				ActionStr = "";

			// Any non-normal mouse action or held key marks the action as -1 even when action text
			// was built.
			if ((mi.mouseAction != MouseInfo.MOUSE_ACTION_NORMAL) || ProxyUtils.HasKeyState(mi.buttonFlags))
				Action = ActionType.ACTION_DEFAULT;

			m_bNavigated = false;
			return ActionStr;
		}

		// Summary:
		//		Virtual function to let control proxy determine where playback should take place
		// Input:
		//		Actionstr - The ActionString for the control which is attached to the record
		//		Action - Type of Action recorded at this point
		//	Output:
		//		ptStart - Point where MouseDown is requred
		//		ptEnd - Point where MouseUp is required
		//	Returns:
		//		1   on success 
		//		-1  if invalid action data or playback can be performed at any point in control
		//			or playback point cannot be calculated
		//		
		public override int GetPlaybackPoints(string Actionstr, int Action, out Point ptStart, out Point ptEnd)
		{
			ptStart = ptEnd = Point.Empty;
			Rectangle RectPlaybackPoint = Rectangle.Empty;
			StringDictionary sdActionData = ProxyUtils.ParseActionData(Actionstr);
			
			// Get the Row and column number (-1 indicates its not set)
			int Row = (sdActionData["Row"] != null)? int.Parse(sdActionData["Row"]) -1 : -1;
			int Col = (sdActionData["Col"] != null)? int.Parse(sdActionData["Col"])-1 : -1;

			// if Cell click
			if ((Row > -1) && (Col > -1))
			{
				// EnsureVisible is a non-public DataGrid method found by reflection; it scrolls
				// the cell into view so GetCellBounds returns a point that can be clicked. If it
				// is absent the cell is not scrolled.
				MethodInfo mi = m_dg.GetType().GetMethod("EnsureVisible", BindingFlags.NonPublic | BindingFlags.Instance);
				if (mi != null)
					mi.Invoke(m_dg, new object[2]{Row, Col});
				RectPlaybackPoint = m_dg.RectangleToScreen(m_dg.GetCellBounds(Row, Col));
			}
			else
				if ( (Row > -1) && (m_dg.RowHeadersVisible))
			{
				// Get Cell Bounds
				RectPlaybackPoint = m_dg.GetCellBounds(Row, 0);
				RectPlaybackPoint = m_dg.RectangleToScreen(RectPlaybackPoint);

				if (Action == ProxyUtils.ActionDoubleClick || Action == ProxyUtils.ActionCollapse)
				{
					// Expand or Collapse symbol is displayed in 25% of the width of the rowheader
					// thus playback performed at that point
					int xRange = m_dg.RowHeaderWidth * 25 / 100;
				
					// Expand/Collapse Symbols are always on the left side of the RowHeader
					RectPlaybackPoint.X = RectPlaybackPoint.X - xRange;
				
					// Width should be set to zero
					RectPlaybackPoint.Width = 0;
					// disable height to crop the click to occur just near the center of the cell
					RectPlaybackPoint.Height = 5;
				}
				else
				{
					// reduce width by RowHeader width
					RectPlaybackPoint.X -= m_dg.RowHeaderWidth;
					// The rectangle is moved one header width left of column 0, so its center
					// falls inside the row header.
					RectPlaybackPoint.Width = m_dg.RowHeaderWidth;
					RectPlaybackPoint.Height = m_dg.PreferredRowHeight;
				}			
			}
			else
				if ((Col > -1) && (m_dg.ColumnHeadersVisible))
					{
						// Screen position of the grid's bounds is taken through the parent; a
						// negative result falls back to converting through the grid itself.
						RectPlaybackPoint = this.m_dg.Parent.RectangleToScreen(this.m_dg.Bounds);
						if (RectPlaybackPoint.X < 0 || RectPlaybackPoint.Y < 0)
							RectPlaybackPoint = this.m_dg.RectangleToScreen(this.m_dg.Bounds);
						// Column headers are located with the preferred width, so this is exact
						// only when every column uses it; e.g. Col 2 with width 75 starts 150
						// pixels right of the grid edge.
						RectPlaybackPoint.X += (m_dg.PreferredColumnWidth * Col); // Width of a column header
						// Steps down one preferred row height, taken as the caption height above
						// the column headers.
						RectPlaybackPoint.Y += m_dg.PreferredRowHeight;
						RectPlaybackPoint.Height = this.m_dg.PreferredRowHeight;
						RectPlaybackPoint.Width = m_dg.PreferredColumnWidth + 5;
			}	
			else
				if ( sdActionData["Location"] != null)
					{
						// should be caption buttons
						string Location = sdActionData["Location"];
						// Any Location other than BackButton is treated as the parent details
						// button.
						RectPlaybackPoint = (Location == BACK_BTN)? GetBackButtonRect() : GetParentDetailsButtonRect();
					}
					else
						return -1;

			ptStart = ptEnd = ProxyUtils.GetRectCenterPoint(RectPlaybackPoint);
			return 1;
		}
		
		// Summary:
		//		Playinterface returned action epilog that performs action on the control other than the mouse event simulation
		//	Input:
		//		Actionstr - Action string corresponding to the action played on a specific point
		//		Action    - Action type performed at the point (Playinterface returned Epilog)
		//	Returns:
		//		 1 - if Epilog performs action
		//		-1 - otherwise		
		public override int PlaybackAction(string Actionstr, int Action)
		{
			int Status = -1;
			StringDictionary sdActionData = ProxyUtils.ParseActionData(Actionstr);
			
			// Get the Row and column number (-1 indicates its not set)
			int Row = (sdActionData["Row"] != null)? int.Parse(sdActionData["Row"]) -1 : -1;
			int Col = (sdActionData["Col"] != null)? int.Parse(sdActionData["Col"])-1 : -1;

			// Every branch below acts on a row, so a column-only string, such as a recorded
			// column-header click, is left to the mouse.
			if (Row == -1)
				return Status;

			// Expand and Select are only applied when not already in that state, so replaying does
			// not toggle a row back.
			if ((Action == ProxyUtils.ActionDoubleClick) && (!m_dg.IsExpanded(Row)) )
			{
				m_dg.Expand(Row);
				Status = 1;
			}
			else if ((Action == ProxyUtils.ActionClick) && (!m_dg.IsSelected(Row)))
			{
				m_dg.Select(Row);
				Status = 1;
			}
			else
				if (Action == ProxyUtils.ActionCollapse)
			{
				m_dg.Collapse(Row);
				Status = 1;
			}
			else
				// If Cell Action
				if ((Row > -1) && (Col > -1) && (Action == ActionType.ACTION_CLICK))
			{
				m_dg.CurrentCell = new DataGridCell(Row, Col);				
				Status = 1;
			}
			return Status;
		}

		public override string GetObjectData(int DataTest, ref int Format)
		{
			string str = "";
			// The format is always table, even for data tests that return nothing.
			Format = ProxyUtils.FormatTable;
			if (DataTest == ProxyUtils.ObjDataTestItems)
			{
				str = GetData(m_dg.DataSource);
			}
			else if (DataTest == DATATEST_VISIBLE_DATA)
			{
				DataSet ds = m_dg.DataSource as DataSet;

				if (ds != null)
					str = GetDataFromTable(ds.Tables[m_dg.DataMember], true);
			}

			Trace.Print("DataGridProxy::GetObjectData()-> Data Fetched is " + "\r\n " + str);

			return str;
		}
		
		// Summary:
		//		DataGrid Eventhandler for Navigate event. This is performed when the DataGridControl
		//		is navigated from one table to another.
		//		This happens when user clicks on a link to other table by clicking on the RowHeader.
		private void OnNavigate(object sender, NavigateEventArgs e)
		{
			// Read and cleared by the next GetActionData call so the navigating click yields no
			// action data.
			m_bNavigated = true;
			Trace.Print("OnNavigate called");
		}

		/* START Playback Helper Functions */
		
		// Summary:
		//		Helper function that gets the Back button bounds of the datagrid.
		//		Because this happens in a paint, we cannot use the Paint Event to
		//		handle this.
		//		Fetches the bounds from the Caption Object, via reflection.
		//
		//	Output:
		//		The Rectangle of the back button
		private Rectangle GetBackButtonRect()
		{
			Rectangle RectReturn = Rectangle.Empty;
			object objDGCaption = GetDataGridCaption();
			if ( objDGCaption == null)
				return RectReturn;
			
			Type captionType = objDGCaption.GetType();
			// backButtonRect is a non-public field of the caption object; its rectangle is in grid
			// client coordinates, hence the screen conversion. Missing field or caption gives
			// Rectangle.Empty.
			FieldInfo fi = captionType.GetField(FIELD_BACKBTN_RECT, BindingFlags.NonPublic | BindingFlags.Instance);
			
			object objRect = null;
			if ( fi != null)
				if ((objRect = fi.GetValue(objDGCaption)) != null)
			{
				RectReturn = (Rectangle)objRect;
				// convert to screen coords
				RectReturn = m_dg.RectangleToScreen(RectReturn);
			}
			return RectReturn;
		}
		
		// Summary:
		//		Helper function that gets the ParentDetails button bounds of the datagrid.
		//		Because this happens in a paint, we cannot use the Paint Event to
		//		handle this.
		//		Fetches the bounds from the Caption Object, via reflection.
		//
		//	Output:
		//		The Rectangle of the parent details button
		private Rectangle GetParentDetailsButtonRect()
		{
			Rectangle RectReturn = Rectangle.Empty;
			
			object objDGCaption = GetDataGridCaption();
			if ( objDGCaption == null)
				return RectReturn;
			
			Type captionType = objDGCaption.GetType();
			// Same lookup as GetBackButtonRect using the downButtonRect field.
			FieldInfo fi = captionType.GetField(FIELD_PARENT_DETAILSBTN_RECT, BindingFlags.NonPublic | BindingFlags.Instance);

			object objRect = null;
			if ( fi != null)
				if ((objRect = fi.GetValue(objDGCaption)) != null)
			{
				RectReturn = (Rectangle)objRect;
				// convert to screen coords
				RectReturn = m_dg.RectangleToScreen(RectReturn);
			}
			
			return RectReturn;
		}
		
		// Summary:
		//		Helper function that gets the Caption Object via reflection
		//	Output:
		//		Object that refers to the DataGridCaption Object
		private object GetDataGridCaption()
		{
			Type gridType = m_dg.GetType();
			
			// Fetch Caption using reflection
			PropertyInfo piCaption = gridType.GetProperty(PROP_DATAGRID_CAPTION, BindingFlags.NonPublic | BindingFlags.Instance);
			if (piCaption != null)
				return piCaption.GetValue(m_dg, null);

			return null;
		}

		// Summary:
		//		Calculates the action string should the mouse action be in the Caption
		//		i.e. The Back or the parent details buttons exist.
		//	Input:
		//		mi     - Fetches the MouseInfo as supplied via MouseHook
		private string GetActionDataForCaption(MouseInfo mi, ref int Action)
		{
			string ActionStr = string.Empty;

			// Fetch Caption using reflection
			object objDGCaption = GetDataGridCaption();
			if ( objDGCaption == null)
				return ActionStr;
			
			Type captionType = objDGCaption.GetType();
			
			bool BackButtonVisible	= true;
			bool DownButtonVisible	= true;

			// Check if Back-Button and ParentDetails button are Visible
			//	If they are not visible, then mouse action couldnt possibly be
			//	on those buttons

			// Fetch Caption using reflection
			PropertyInfo piProp = captionType.GetProperty("BackButtonVisible", BindingFlags.NonPublic | BindingFlags.Instance);
			if ( piProp != null)
				BackButtonVisible &= Convert.ToBoolean(piProp.GetValue(objDGCaption, null));
			
			piProp = captionType.GetProperty("DownButtonVisible", BindingFlags.NonPublic | BindingFlags.Instance);
			if ( piProp != null)
				DownButtonVisible &= Convert.ToBoolean(piProp.GetValue(objDGCaption, null));

			// Both buttons must be visible before the caption is hit-tested; if either is hidden
			// no caption action is recorded.
			if (!(BackButtonVisible && DownButtonVisible))
				return ActionStr;

			// Get the client relative point of the mouse location
			Point PtClientRelative = m_dg.PointToClient(new Point(mi.xStart, mi.yStart));

			// Use reflection to call 'FindLocation' of the datagrid Caption object
			// FindLocation(int x, int y)
			// Includes hit-test button symbol around the region of the back button 
			MethodInfo miFindLocation = captionType.GetMethod("FindLocation", BindingFlags.NonPublic | BindingFlags.Instance);
			if ( miFindLocation != null)
			{
				// FindLocation takes client coordinates; the result is compared as 1 for the back
				// button and 2 for parent details, and any other value records nothing.
				object objRetBtnLoc = miFindLocation.Invoke(objDGCaption, new object[2] {PtClientRelative.X, PtClientRelative.Y});
				
				if ( objRetBtnLoc != null)
				{
					int CaptionLocation = Convert.ToInt32(objRetBtnLoc);

					if ( CaptionLocation == 1)
						ActionStr = "Location=" +  BACK_BTN;
					else
						if (CaptionLocation == 2)
						ActionStr = "Location=" +  PARENT_DETAILS_BTN;
				}
			}

			return ActionStr;
		}

		// Summary:
		//		Helper function that fetches the data recursively from the source
		//	Input:
		//		src - source of the datagrid
		//	Output:
		//		Data contained in their tostring representation in rows and columns
		private string GetData(object src)
		{
			string MyText = "";
			DataViewManager dvmST = null;

			// If the DataSource is a DataViewManager
			if ( src is DataViewManager )
			{
				// Fetch the DataViewManager object
				dvmST = src as DataViewManager;
				
				MyText = GetDataFromDataViewManager(dvmST);
			}
			else
				// If the source is a dataview
				if ( src is DataView )
			{
				DataView dv = src as DataView;

				MyText = GetDataFromTable(dv.Table, true);
			}
			else
				// If the source is a datatable
				if ( src is DataTable )
			{
				MyText = GetDataFromTable(src as DataTable, true);
			}
			else
				// If source is a dataset
				if ( src is DataSet )
			{
				DataSet ds = src as DataSet;
				dvmST = ds.DefaultViewManager;
				MyText = GetDataFromDataViewManager(dvmST);
			}
			else
				// If the source is a List
				if ( src is IListSource )
			{
				IList list = (src as IListSource).GetList();
				// An IListSource is unwrapped and handled again through the recursive call,
				// normally ending in the IList branch.
				MyText = GetData(list);
			}
			else
				if ( src is IList)
			{
				MyText = GetDataFromList(src as IList);
			}
				
			// An unrecognised source type returns an empty string.
			MyText = MyText.Trim();
			return MyText;
		}

		// Summary:
		//		Get the data from a List object. To retreive properties to be displayed
		//		as columns in <TRACEDATA> part of result stream, it uses datagridtablestyles
		//		being displayed currently and gets the MappingName for each property
		//	Input : 
		//		list - List which contains the data
		//  Returns :
		//		Data in Tab Seperated format
		private string GetDataFromList(IList list)
		{
			string  strData = string.Empty;

			
			if ( (list == null) || list.Count == 0)
				return strData;

			// The first item decides the layout for the whole list, so a mixed list is formatted
			// by the first item's type.
			object	obj = list[0];
			Type	objType = obj.GetType();

			// if it is not a primitive type, (i.e. its an object)
			// get the datagridtablestyles, it contains the properties to display
			// and their associated properties to display the columns
			if (!objType.IsPrimitive)
			{
				GridTableStylesCollection gridTableStyles = m_dg.TableStyles;
				// Object lists need a table style for their columns; without one nothing is
				// returned.
				if (gridTableStyles.Count == 0)
					return strData;
				// Only the first table style supplies the columns, and each MappingName is read as
				// a public property of the item.
				GridColumnStylesCollection gridColumnStyles = gridTableStyles[0].GridColumnStyles;
				foreach(DataGridColumnStyle gcs in gridColumnStyles)
				{
					strData = strData + gcs.HeaderText + ProxyUtils.FieldSeperator;
				}
				strData = strData + ProxyUtils.RecordSeperator;

				foreach(object list_obj in list)
				{
					foreach(DataGridColumnStyle gcs in gridColumnStyles)
					{
						strData = strData + GetPropertyValue(gcs.MappingName, list_obj) + ProxyUtils.FieldSeperator;
					}
					strData = strData + ProxyUtils.RecordSeperator;
				}
			}
			else // Object is a primitive type
			{
				foreach(object list_obj in list)
				{
					strData = strData + list_obj.ToString() + ProxyUtils.RecordSeperator;
				}				
			}

			return strData;
		}
		
		private string GetPropertyValue(string Property, object obj)
		{
			try
			{
				Type objtype = obj.GetType();
				PropertyInfo propinfo = objtype.GetProperty(Property);
				// A missing property leaves propinfo null, so GetValue throws and the catch
				// returns an empty string.
				object retval = propinfo.GetValue(obj, null);
				return (retval == null)? string.Empty : retval.ToString(); 
			}
			catch (Exception)
			{
				// Occurs if property does not exist in the class
			}
			return string.Empty;
		}
		// 
		// Summary:
		//		Helper function that gets the data from a dataview manager
		//	Input:
		//		DataViewMgr - DataViewManager that is bound to the dataset 
		//					  for which all data is to be fetched
		//	Output:
		//		Data contained in dataset
		private string GetDataFromDataViewManager(DataViewManager DataViewMgr)
		{
			DataSet	DataST = DataViewMgr.DataSet;

			DataTableCollection DataTableColl = DataST.Tables;

			string strData = "";

			// Loop through all the tables in the Dataset
			for(int i=0; i < DataTableColl.Count; i++)
			{
				// Each table is followed by two record separators, leaving a blank line between
				// tables.
				strData += GetDataFromTable(DataTableColl[i], false) + ProxyUtils.RecordSeperator + ProxyUtils.RecordSeperator ;
			}

			return strData;
		}

		// Summary:
		//		Helper function that gets the data from a specific datatable object
		//	Input:
		//		Table - DataTable for which the data has to be fetches
		//		IncludedChildRelations - if true, it performs a search on all child relations
		//								 of that table and concatenates in the returning string
		//	
		//	Output:
		//		Data contained in that table, and optional child tables
		private string GetDataFromTable(DataTable Table, bool IncludeChildRelations)
		{
			string		strData = "";
			DataRow		Row;
			
			// The table name heads the block only when child relations are not listed, i.e. when
			// several tables are dumped together.
			if ( !IncludeChildRelations )
				strData = strData + Table.TableName + ProxyUtils.RecordSeperator;
			
			DataColumnCollection Columns = Table.Columns;

			for(int i = 0; i < Columns.Count ; i++)
			{
				strData += Columns[i].ColumnName + ProxyUtils.FieldSeperator;
			}
			strData += ProxyUtils.RecordSeperator;
			
			DataRowCollection Rows = Table.Rows;

			// Loop through entire row collection and retreive each row's data
			for( int i = 0 ; i< Rows.Count ; i++)
			{
				Row = Rows[i];
				strData = strData + GetDataFromRow(Row) + ProxyUtils.RecordSeperator;
				
				// If Child Tables Required to be included within this table,
				if ( IncludeChildRelations)
				{
					DataRelationCollection drcoll = Table.ChildRelations;
					int level = 1;
					// The relation tree is appended under every row, so each row is followed by
					// the same relation names rather than that row's child data.
					AppendChildTableRelations(drcoll,ref strData, ref level);
				}
			}

			return strData;
		}
		
		// Summary:
		//		Helper function that gets the data from a specific datatable object
		//	Input:
		//		Row - DataRow for which the data for all columns has to be concatenated
		//	Output:
		//		Data contained for that datarow
		private static string GetDataFromRow(DataRow row)
		{
			string strRow = "";

			object[] ItemArray = row.ItemArray;

			for (int j=0; j < row.ItemArray.Length; j++)
			{
				// A DBNull value gives its ToString text; a trailing field separator follows each
				// column.
				strRow += ItemArray[j].ToString() + ProxyUtils.FieldSeperator;
			}
			return strRow;
		}

		// Summary:
		//		Helper function that appends the child tablle releationships to be  
		//	Input:
		//		drcoll - DataRelationCollection of the parent table
		//		Text   - Appends the child relationship data into that string
		//		level  - Level to which the current datatable is at in the hierarchy 
		//
		private static void AppendChildTableRelations(DataRelationCollection drcoll, ref string Text, ref int level)
		{
			foreach (DataRelation dr in drcoll)
			{
				Text = Text + AddTabs(level) + dr.RelationName + ProxyUtils.RecordSeperator;
				level = level + 1;
				// Recurses depth first with one more tab per level, restoring level afterwards. No
				// path without a cycle is deeper than there are tables, so a cycle of relations,
				// such as a table related to itself, ends there.
				if (level <= dr.DataSet.Tables.Count)
					AppendChildTableRelations(dr.ChildTable.ChildRelations, ref Text, ref level);
				level = level - 1;
			}			
		}

		// Summary:
		//		Helper function to include "\t" in text string to indicate indentation at each level
		private static string AddTabs(int NoOfTabs)
		{
			string str = "";
			for (int i=0; i < NoOfTabs; i++)
			{
				str = str + ProxyUtils.FieldSeperator;
			}
			return str;
		}
		/* END Playback functions*/
	}
}
