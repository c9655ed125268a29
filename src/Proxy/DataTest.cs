namespace dotNETSpy.Proxy
{
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;


	/// <summary>
	/// ActionDataTypes : the data to fetch
	///		NotRequired		- Action string is not required. The action string is equal to the SimpleCmdstring
	///		Text			- properties that store text which is typed in to the control. 
	///		Value			- values that store the bounds or limits for a control's value. Examples are Maximum, Minimum and Value at hand.
	///		Count			- number of a specified object within the control, for example: Lines of text in a TextBox, or childItems in a TreeView.
	///		Position		- index of a particular selected item in the object (last selected), for example fetching the selected tab
	///		TableContents	- fetching the data associated with a grid.
	///
	///	FillStyle			- FORMAT_ARRAY : Actions need the data in the SafeArray form
	///		Array			-	When specific row and column are selected
	///		String			-	Two possibilities exist in the two cases below
	///				1. SafeArray of dimension {1,2} i.e. both rows and col dimensions are equal to 1.
	///						DataString = StringData;
	///				2. When only the col dimension is 1.
	///						DataString = RownCols~~.
	///						DataString = rows[0] ~ rows[1] ~ rows[2] ~ .. ~ "~~"
	///								 ~ cols[0] ~ cols[1] ~ cols[2] ~ .. ~ "~~"
	///		List			-	When no selected row or column is available
	///		ListWithHeaders -	When the grid only has column headers
	///		ListWithRowCol	-	When the grid has both row and column headers
	///	Indexing convention : 
	///		{1,2} or {2,0} :- col0			- applies to : ">2"|"<" | ">"
	///		{1,2} or {2,1} :- col0~~        - applies to : "@"
	///						  col0~~col1
	///						  col0~~col1~~col2
	///						   pstring : col0~~col1~~col2~~"<"~~">"
	///		{1,2} or {2,2} : col0~~col1
	///  {1,2} & {2,*}: col0~~col1~~col2...coln
	///  {2,2} : row0;row1;row2~~col0;col1;col2
	/// </summary>
	[ComVisible(false)]
	public struct ActionDataConstants
	{
        /// <summary>
        /// Prefixes name the kind of data carried in an action string; the values are matched as
        /// text, so renaming one breaks stored recordings.
        /// </summary>
        public const string ACTPREFIX_DATA_NOT_REQUIRED     = "NotRequired";
		public const string ACTPREFIX_TEXT					= "Text";
		public const string ACTPREFIX_VALUE					= "Value";
		public const string ACTPREFIX_INDEX					= "Index";
		public const string ACTPREFIX_POSITION				= "Position";
		public const string ACTPREFIX_ITEMDATA				= "ItemData";
		public const string ACTPREFIX_LOCATION				= "Location";
		public const string ACTPREFIX_COLPOSITION			= "Col";
		public const string ACTPREFIX_ROWPOSITION			= "Row";
		public const string ACTPREFIX_COLTITLE				= "ColTitle";
		public const string ACTPREFIX_ROWTITLE				= "RowTitle";
		public const string ACTPREFIX_COLNAME				= "ColName";
		public const string ACTPREFIX_ROWNAME				= "RowName";
		public const string ACTPREFIX_COORDS				= "Coords";
		public const string ACTPREFIX_STARTDATE				= "StartDate";
		public const string ACTPREFIX_ENDDATE				= "EndDate";
		public const string ACTPREFIX_AREANAME				= "AreaName";
		public const string ACTPREFIX_PROPERTY				= "Property";
		public const string ACTPREFIX_TOOLTIPTEXT			= "ToolTipText";
	}
    /// <summary>
    /// ObjectDataTestTypes -- needed for obtaining the data
    ///		Normal			- The Text or the caption
    ///		ItemData		- For containers in which there are more than one item, the Data store for the object
    ///					  which is displayed on the index.
    /// </summary>
    [ComVisible(false)]
    public struct DataTestType
    {
        /// <summary>
        /// Values are single bits so tests can be combined, for example CONTENTS | SELECTED = 5.
        /// </summary>
        public const int DATATEST_CONTENTS = 1;
        public const int DATATEST_ITEMDATA = 2;
        public const int DATATEST_SELECTED = 4;
    }

    /// <summary>
    /// Action Types : The different action that can be played back
    ///		Mouse Buttons and the extra keys provides the different ActionTypes.
    /// </summary>
    [ComVisible(false)]
    public struct ActionType
    {
        /// <summary>
        /// -1 is the value GetActionData reports when no adapter assigns an action.
        /// </summary>
        public const int ACTION_DEFAULT = -1;
        public const int ACTION_MOUSECLICK = 0;
        public const int ACTION_MOUSEDBLCLICK = 1;
        public const int ACTION_MOUSEDRAG = 2;
        public const int ACTION_MOUSEMOVE = 3;
        public const int ACTION_MIDDLEBUTN_CLICK = 4;
        public const int ACTION_SHIFT_LEFTBUTN = 5;
        public const int ACTION_CTRL_LEFTBUTN = 6;
        public const int ACTION_SHIFTCTRL_LEFTBUTN = 7;
        public const int ACTION_SHIFT_MIDDLEBUTN = 8;
        public const int ACTION_CTRL_MIDDLEBUTN = 9;
        public const int ACTION_SHIFTCTRL_MIDDLEBUTN = 10;
        public const int ACTION_SHIFT_RIGHTBUTN = 11;
        public const int ACTION_CTRL_RIGHTBUTN = 12;
        public const int ACTION_SHIFTCTRL_RIGHTBUTN = 13;

        //  MouseClickAction types. Left CLick
        public const int ACTION_CLICK = 1301;
        public const int ACTION_MIDDLE_CLICK = 1302;
        public const int ACTION_RIGHT_CLICK = 1303;
        public const int ACTION_SHIFT_CLICK = 1304;
        public const int ACTION_SHIFT_MIDDLE_CLICK = 1305;
        public const int ACTION_SHIFT_RIGHT_CLICK = 1306;
        public const int ACTION_CTRL_CLICK = 1307;
        public const int ACTION_CTRL_MIDDLE_CLICK = 1308;
        public const int ACTION_CTRL_RIGHT_CLICK = 1309;
        public const int ACTION_ALT_CLICK = 1310;
        public const int ACTION_ALT_MIDDLE_CLICK = 1311;
        public const int ACTION_ALT_RIGHT_CLICK = 1312;
        public const int ACTION_SHIFTCTRL_CLICK = 1313;
        public const int ACTION_SHIFTCTRL_MIDDLE_CLICK = 1314;
        public const int ACTION_SHIFTCTRL_RIGHT_CLICK = 1315;
        public const int ACTION_SHIFTALT_CLICK = 1316;
        public const int ACTION_SHIFTALT_MIDDLE_CLICK = 1317;
        public const int ACTION_SHIFTALT_RIGHT_CLICK = 1318;
        public const int ACTION_CTRLALT_CLICK = 1319;
        public const int ACTION_CTRLALT_MIDDLE_CLICK = 1320;
        public const int ACTION_CTRLALT_RIGHT_CLICK = 1321;
        public const int ACTION_SHIFTCTRLALT_CLICK = 1322;
        public const int ACTION_SHIFTCTRLALT_MIDDLE_CLICK = 1323;
        public const int ACTION_SHIFTCTRLALT_RIGHT_CLICK = 1324;

        //  DblClick types
        public const int ACTION_DBLCLICK = 1325;
        public const int ACTION_MIDDLE_DBLCLICK = 1326;
        public const int ACTION_RIGHT_DBLCLICK = 1327;
        public const int ACTION_SHIFT_DBLCLICK = 1328;
        public const int ACTION_SHIFT_MIDDLE_DBLCLICK = 1329;
        public const int ACTION_SHIFT_RIGHT_DBLCLICK = 1330;
        public const int ACTION_CTRL_DBLCLICK = 1331;
        public const int ACTION_CTRL_MIDDLE_DBLCLICK = 1332;
        public const int ACTION_CTRL_RIGHT_DBLCLICK = 1333;
        public const int ACTION_ALT_DBLCLICK = 1334;
        public const int ACTION_ALT_MIDDLE_DBLCLICK = 1335;
        public const int ACTION_ALT_RIGHT_DBLCLICK = 1336;
        public const int ACTION_SHIFTCTRL_DBLCLICK = 1337;
        public const int ACTION_SHIFTCTRL_MIDDLE_DBLCLICK = 1338;
        public const int ACTION_SHIFTCTRL_RIGHT_DBLCLICK = 1339;
        public const int ACTION_SHIFTALT_DBLCLICK = 1340;
        public const int ACTION_SHIFTALT_MIDDLE_DBLCLICK = 1341;
        public const int ACTION_SHIFTALT_RIGHT_DBLCLICK = 1342;
        public const int ACTION_CTRLALT_DBLCLICK = 1343;
        public const int ACTION_CTRLALT_MIDDLE_DBLCLICK = 1344;
        public const int ACTION_CTRLALT_RIGHT_DBLCLICK = 1345;
        public const int ACTION_SHIFTCTRLALT_DBLCLICK = 1346;
        public const int ACTION_SHIFTCTRLALT_MIDDLE_DBLCLICK = 1347;
        public const int ACTION_SHIFTCTRLALT_RIGHT_DBLCLICK = 1348;

        //  Drag types
        public const int ACTION_DRAG = 1349;
        public const int ACTION_MIDDLE_DRAG = 1350;
        public const int ACTION_RIGHT_DRAG = 1351;
        public const int ACTION_SHIFT_DRAG = 1352;
        public const int ACTION_SHIFT_MIDDLE_DRAG = 1353;
        public const int ACTION_SHIFT_RIGHT_DRAG = 1354;
        public const int ACTION_CTRL_DRAG = 1355;
        public const int ACTION_CTRL_MIDDLE_DRAG = 1356;
        public const int ACTION_CTRL_RIGHT_DRAG = 1357;
        public const int ACTION_ALT_DRAG = 1358;
        public const int ACTION_ALT_MIDDLE_DRAG = 1359;
        public const int ACTION_ALT_RIGHT_DRAG = 1360;
        public const int ACTION_SHIFTCTRL_DRAG = 1361;
        public const int ACTION_SHIFTCTRL_MIDDLE_DRAG = 1362;
        public const int ACTION_SHIFTCTRL_RIGHT_DRAG = 1363;
        public const int ACTION_SHIFTALT_DRAG = 1364;
        public const int ACTION_SHIFTALT_MIDDLE_DRAG = 1365;
        public const int ACTION_SHIFTALT_RIGHT_DRAG = 1366;
        public const int ACTION_CTRLALT_DRAG = 1367;
        public const int ACTION_CTRLALT_MIDDLE_DRAG = 1368;
        public const int ACTION_CTRLALT_RIGHT_DRAG = 1369;
        public const int ACTION_SHIFTCTRLALT_DRAG = 1370;
        public const int ACTION_SHIFTCTRLALT_MIDDLE_DRAG = 1371;
        public const int ACTION_SHIFTCTRLALT_RIGHT_DRAG = 1372;

        //	This is to separate mouse actions from the other requests
        public const int ACTION_HIGHLIGHT = 1481;

        // used for selecting options in a listbox
        public const int ACTION_SELECT = 1482;
        public const int ACTION_DESELECT = 1483;
        public const int ACTION_EXTENDSELECT = 1484;
        public const int ACTION_MULTISELECT = 1485;
        public const int ACTION_CHECK = 1486;
        public const int ACTION_UNCHECK = 1487;
        public const int ACTION_INDETERMINATE = 1488;
        public const int ACTION_EXPAND = 1489;
        public const int ACTION_COLLAPSE = 1490;

        public const int ACTION_NAVIGATEBACK = 1504;
        public const int ACTION_NAVIGATETO = 1505;
    }

	/// <summary >
	///  DataFormats 
	/// </summary>
	public enum DataFormats
	{
		/// <summary>
		/// Numbering starts at 1; GetObjectData's default of 1 therefore means FORMAT_ARRAY.
		/// </summary>
		FORMAT_ARRAY = 1,
		FORMAT_STRING,
		FORMAT_LIST,
		FORMAT_LIST_WITH_COL_HEADERS,
		FORMAT_LIST_WITH_ROW_HEADERS,
		FORMAT_LIST_WITH_ROWCOL_HEADERS
	};
}
