/*
 * Collects the Win32 style, position, metric and scroll bar constants and the user32 and Kernel32
 * entry points used to read window styles and parents, enumerate windows, and attach or remove
 * named properties on windows.
 */
namespace dotNETSpy
{
	using System;
	using System.Runtime.InteropServices;

   /// <summary>
   /// Win32 constants and native function declarations
   /// </summary>
	[Serializable]
	[ ComVisible ( false ) ]
	public class WIN32
	{   
		/// <summary>
		/// Callback shape for the window enumeration functions below; returning true continues the
		/// enumeration and false stops it.
		/// </summary>
		[ ComVisible ( false ) ]
		public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

		// Running Object Table Flags
		public const int ROTFLAGS_REGISTRATIONKEEPSALIVE = 1;

		// Window Long Offset
		public const int GWL_STYLE = -16;

		// Class Long Offset
		public const int GCL_STYLE = -26;

		// Window Style constants
		public const int WS_CHILD = 1 << 30;
		/// <summary>
		/// Two bits, so a check for a real title bar must test that both are set, not just either
		/// one.
		/// </summary>
		public const int WS_CAPTION = (1 << 22) | (1 << 23);
		/// <summary>
		/// Kept as uint because bit 31 is the sign bit of int; ANDing it with an int style promotes
		/// both operands to long.
		/// </summary>
		public const uint WS_POPUP = (1u << 31);
		public const int WS_VISIBLE = (1 << 28);
		
		// Relative Position constants
		public const int GW_HWNDNEXT = 2;
		public const int GW_CHILD = 5;

        public const int SM_CXHSCROLL = 21;
        public const int SM_CYVSCROLL = 20;
        public const int SM_CYVTHUMB = 9;
        public const int SM_CXHTHUMB = 10;
        public const int SM_CXVSCROLL = 2;
        public const int SM_CYHSCROLL = 3;
        /// <summary>
        /// Scroll bar disable flags: LEFT and UP share 1, RIGHT and DOWN share 2, and BOTH is their
        /// OR, 3.
        /// </summary>
        public const int ESB_DISABLE_BOTH = 3;
        public const int ESB_DISABLE_LEFT = 1;
        public const int ESB_DISABLE_RIGHT = 2;
        public const int ESB_DISABLE_UP = 1;
        public const int ESB_DISABLE_DOWN = 2;
		[ DllImport("Kernel32", CharSet=System.Runtime.InteropServices.CharSet.Auto) ]
		public static extern void OutputDebugString(String msg);

        [DllImport("user32")]
        public static extern int GetWindowLong(IntPtr hWnd, int offset);

		[DllImport("user32")]
		public static extern int GetClassLong(IntPtr hWnd, int offset);

		[DllImport("user32")]
		public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32", EntryPoint = "SetWindowText")]
		public static extern int SetWindowText(IntPtr hWnd, String title);

        [DllImport("user32")]
		public static extern bool SetProp(IntPtr hWnd, String lpStr, IntPtr hData);

        /// <summary>
        /// RemoveProp below returns the same stored handle GetProp would, so a caller can release
        /// what it took off the window.
        /// </summary>
        [DllImport("user32")]
		public static extern IntPtr GetProp(IntPtr hWnd, String lpStr);

        [DllImport("user32")]
		public static extern IntPtr RemoveProp(IntPtr hWnd, String lpStr);

        /// <summary>
        /// Returns the owning thread id and writes the process id into procId.
        /// </summary>
        [DllImport("user32")]
		public static extern int GetWindowThreadProcessId(IntPtr hWnd, ref int procId);

		[DllImport("user32")]
		public static extern int GetSystemMetrics ( int nIndex );

		[ DllImport("Kernel32", CharSet=System.Runtime.InteropServices.CharSet.Auto) ]
		public static extern int GetCurrentProcessId();

		[DllImport("user32")]
		public static extern bool EnumWindows([MarshalAs(UnmanagedType.FunctionPtr)] EnumWindowsProc wndProc, IntPtr lParam);

		[DllImport("user32")]
		public static extern bool EnumChildWindows(IntPtr hWndParent, [MarshalAs(UnmanagedType.FunctionPtr)] EnumWindowsProc wndProc, IntPtr lParam);

		[DllImport("user32")]
		public static extern bool EnumDesktopWindows(IntPtr hDesktop, [MarshalAs(UnmanagedType.FunctionPtr)] EnumWindowsProc wndProc, IntPtr lParam);

		[DllImport("user32")]
		public static extern UInt32 WaitForInputIdle(IntPtr hProcess, UInt32 millisecs);

		[DllImport("user32")]
		public static extern IntPtr GetWindow( IntPtr hWnd, UInt32 Cmd );

		[DllImport("user32")]
		public static extern IntPtr GetDesktopWindow();
	}//class
}
