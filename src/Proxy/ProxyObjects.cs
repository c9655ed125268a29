namespace dotNETSpy.Proxy
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Miscellaneous constants.
	/// </summary>
	[ComVisible(false)]
	public struct Status
	{
		public const int SUCCESS	= 1;
		public const int FAILURE	= -1;
	}

	/// <summary>
	/// Scrolling constants.
	/// </summary>
	[ComVisible(false)]
	public struct ScrollConstants
	{
		/// <summary>
		/// The actions form one contiguous range from 1400 to 1413.
		/// </summary>
		public const int SCROLLACTION_LINEUP		= 1400;
		public const int SCROLLACTION_LINEDOWN		= 1401;
		public const int SCROLLACTION_LINELEFT		= 1402;
		public const int SCROLLACTION_LINERIGHT		= 1403;
		public const int SCROLLACTION_PAGEUP		= 1404;
		public const int SCROLLACTION_PAGEDOWN		= 1405;
		public const int SCROLLACTION_PAGELEFT		= 1406;
		public const int SCROLLACTION_PAGERIGHT		= 1407;
		public const int SCROLLACTION_HORIZSCROLLTO	= 1408;
		public const int SCROLLACTION_VERTSCROLLTO	= 1409;
		public const int SCROLLACTION_TOP			= 1410;
		public const int SCROLLACTION_LEFT			= 1411;
		public const int SCROLLACTION_BOTTOM		= 1412;
		public const int SCROLLACTION_RIGHT			= 1413;
	}

	/// <summary>
	/// Constants relating to the mouse.
	/// </summary>
	[ComVisible(false)]
	public struct MouseConstants
	{
		public const int MK_LBUTTON		= 0x0001;	/* The left mouse button is down. */
		public const int MK_RBUTTON		= 0x0002;	/* The right mouse button is down. */
		/// <summary>
		/// The flag values are not in numeric order: middle button is 0x0010 while SHIFT and CTRL
		/// take 0x0004 and 0x0008. Each is a distinct single bit, so they can be OR-ed together,
		/// for example left button with CTRL gives 0x0009.
		/// </summary>
		public const int MK_MBUTTON		= 0x0010;	/* The middle mouse button is down. */
		public const int MK_SHIFT		= 0x0004;	/* The SHIFT key is down. */
		public const int MK_CONTROL		= 0x0008;	/* The CTRL key is down. */
		public const int MK_ALT			= 0x0020;	/* The ALT key is down. */
	}

	/// <summary>
	/// Property error constants.
	/// </summary>
	[ComVisible(false)]
	public struct PropertyErrorConstants
	{
		/// <summary>
		/// No error is 1, the same value as Status.SUCCESS. Errors start at 60001, and the 601xx
		/// codes cover failures when writing or indexing a property.
		/// </summary>
		public const int PROPERR_NONE					= 1;
		public const int PROPERR_HASNOVALUE				= 60001;
		public const int PROPERR_UNKNOWNERROR			= 60002;
		public const int PROPERR_VALUESKIPPED			= 60003;
		public const int PROPERR_NOTSUPPORTED			= 60004;
		public const int PROPERR_OUTOFMEMORY			= 60005;
		public const int PROPERR_OBJECTNOTVALID			= 60006;
		public const int PROPERR_CONTEXTNOTVALID		= 60007;

		public const int PROPERR_READONLY				= 60101;
		public const int PROPERR_INVALIDDATATYPE		= 60102;
		public const int PROPERR_UNKNOWNPROPERTY		= 60103;
		public const int PROPERR_NOTVALIDFOROBJECT		= 60104;
		public const int PROPERR_ARRAYTOOSMALL			= 60105;
		public const int PROPERR_ARRAYTOOLARGE			= 60106;
		public const int PROPERR_INDEXOUTOFBOUNDS		= 60107;
		public const int PROPERR_PROPERTYNOTARRAY		= 60108;
		public const int PROPERR_INVALIDVALUE			= 60109;
		public const int PROPERR_ERRORMODIFYINGVALUE	= 60110;
	}

	/// <summary>
	/// Constants relating to object data.
	/// </summary>
	[ComVisible(false)]
	public struct ObjectDataConstants
	{
		/// <summary>
		/// Rows are joined by carriage return plus line feed and columns by a tab, so a cell value
		/// holding either sequence would split into extra rows or columns when the text is parsed
		/// back.
		/// </summary>
		public const string ROW_SEPARATOR = "\r\n";
		public const string COL_SEPARATOR = "\t";
	}
}
