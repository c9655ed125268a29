namespace dotNETSpy
{
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;
	using System.Reflection;
	using System.Windows.Forms;
   /// <summary>
   /// Object recognition properties are passed back bfrom as - dotNET.Spy Process.
   /// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)] 
	[ Serializable ]
	public struct RecogInfo
	{
		public int hWnd;
		/// <summary>
		/// Each string field is marshalled as a BSTR, so the native side owns and frees its own
		/// copy.
		/// </summary>
		[ MarshalAs ( UnmanagedType.BStr ) ]
		public string Name;
		public int Index;
		[ MarshalAs ( UnmanagedType.BStr ) ]
		public string RobotType;
		[ MarshalAs ( UnmanagedType.BStr ) ]
        public string RealType;
		[ MarshalAs ( UnmanagedType.BStr ) ]
		public string Text;
		public RecogInfo ( int hWnd, string Name, int Index, string RobotType, string RealType, string Text ) 
		{
			this.hWnd = hWnd;
			this.Name = Name;
			this.Index = Index;
			this.RobotType = RobotType;
			this.RealType = RealType;
			this.Text = Text;		
		}
		/// <summary>
		/// Default value meaning "no object": handle 0, Index -1 and empty strings. A new copy is
		/// built on every read.
		/// </summary>
		public static RecogInfo Empty
		{
			get
			{		
				return new RecogInfo( 0, "", -1, "", "" , "");
			}
		}
	}
	[ComVisible(false)]
	public struct RobotConstants
	{ 
		/// <summary>
		/// Name of the window property that holds the proxy pointer. The same name must be used for
		/// both setting and removing it.
		/// </summary>
		public const string RBT_SPY = "RBTSPYWINPROXY";
		/*
		 * The assembly contains the class with the method
		 * to be called in the remote domain, which is
		 * dotNETSpy.RbtWindowProxy
		 */
		public static string DOTNETSPY_ASSEMBLY_DISPLAY_NAME = typeof ( RbtWindowProxy ) . Assembly . FullName ;
		/*
		 * Property represents that the
		 * given window handle is a window proxy
		 */
		public const string CTRL_PROXY_ATTRIBUTE = "PROXY" ;
	}//struct
}
