using System;
using System.Collections ;
using System.Reflection ;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO ;
using System.Windows.Forms ;
using System.Resources ;
using dotNETSpy.Helper ;
using dotNETSpy.Proxy ;

namespace dotNETSpy
{
	[ComVisibleAttribute(false)]
	public struct RobotControlTypes
	{
		/// <summary>
		/// Keyed by Type.ToString() names, with '+' for nested types. The second column is the type
		/// whose handling is used, e.g. LinkLabel is treated as Label.
		/// </summary>
		public static string[,] Types = 
//			Read-Only array that has mapping for the robot control types and their base types .
//			Each entry will be of the form { <.net type name , .Net control base type name > }
		{
			{"System.Windows.Forms.Button", "System.Windows.Forms.Button"},
			{"System.Windows.Forms.PropertyGridInternal.DropDownButton", "System.Windows.Forms.Button"},

			{"System.Windows.Forms.TextBox", "System.Windows.Forms.TextBox"},
			{"System.Windows.Forms.PropertyGridInternal.PropertyGridView+GridViewEdit", "System.Windows.Forms.TextBox"},
			{"System.Windows.Forms.UpDownBase+UpDownEdit", "System.Windows.Forms.TextBox"},
			{"System.Windows.Forms.DataGridTextBox", "System.Windows.Forms.TextBox"},

			{"System.Windows.Forms.ListBox", "System.Windows.Forms.ListBox"},
			{"System.Windows.Forms.PropertyGridInternal.PropertyGridView+GridViewListBox", "System.Windows.Forms.ListBox"},

			{"System.Windows.Forms.Label", "System.Windows.Forms.Label"},
			{"System.Windows.Forms.LinkLabel", "System.Windows.Forms.Label"},
			
			{"System.Windows.Forms.ScrollBar", "System.Windows.Forms.ScrollBar"},
			{"System.Windows.Forms.VScrollBar", "System.Windows.Forms.ScrollBar"},
			{"System.Windows.Forms.HScrollBar", "System.Windows.Forms.ScrollBar"},
			
			{"System.Windows.Forms.CheckBox", "System.Windows.Forms.CheckBox"},
			{"System.Windows.Forms.Design.DockEditor+DockUI+DockEditorCheckBox", "System.Windows.Forms.CheckBox"},

			{"System.Windows.Forms.UpDownBase", "System.Windows.Forms.UpDownBase"},
			{"System.Windows.Forms.NumericUpDown", "System.Windows.Forms.UpDownBase"},
			{"System.Windows.Forms.DomainUpDown", "System.Windows.Forms.UpDownBase"},
			{"System.Windows.Forms.UpDownBase+UpDownButtons", "System.Windows.Forms.UpDownBase"},

			{"System.Windows.Forms.ProgressBar", "System.Windows.Forms.ProgressBar"},

			{"System.Windows.Forms.TabControl", "System.Windows.Forms.TabControl"},

			{"System.Windows.Forms.TrackBar", "System.Windows.Forms.TrackBar"},

			{"System.Windows.Forms.ToolBar", "System.Windows.Forms.ToolBar"},

			{"System.Windows.Forms.DateTimePicker", "System.Windows.Forms.DateTimePicker"},
			{"System.Windows.Forms.MonthCalendar", "System.Windows.Forms.MonthCalendar"},
			
			{"System.Windows.Forms.RichTextBox", "System.Windows.Forms.RichTextBox"},

			{"System.Windows.Forms.StatusBar", "System.Windows.Forms.StatusBar"},

			{"System.Windows.Forms.CheckedListBox", "System.Windows.Forms.CheckedListBox"},

			{"System.Windows.Forms.ComboBox", "System.Windows.Forms.ComboBox"},

			{"System.Windows.Forms.RadioButton", "System.Windows.Forms.RadioButton"},

			{"System.Windows.Forms.GroupBox", "System.Windows.Forms.GroupBox"},

			{"System.Windows.Forms.ListView", "System.Windows.Forms.ListView"},

			{"System.Windows.Forms.TreeView", "System.Windows.Forms.TreeView"},
			
			{"System.Windows.Forms.TabPage", "System.Windows.Forms.TabPage"},
			{"System.Windows.Forms.DataGrid", "System.Windows.Forms.DataGrid"},
			{"System.Windows.Forms.Form", "System.Windows.Forms.Form"},
			{"System.Windows.Forms.PropertyGridInternal.PropertyGridView+DropDownHolder", "System.Windows.Forms.PropertyGridInternal.PropertyGridView+DropDownHolder"},


			{"System.Windows.Forms.Splitter", "System.Windows.Forms.Splitter"}, 
			{"System.Windows.Forms.Panel", "System.Windows.Forms.Panel"}, 
			{"System.Windows.Forms.PictureBox", "System.Windows.Forms.PictureBox"},

			// Dev Studio Controls
			{"System.Windows.Forms.PropertyGrid", "System.Windows.Forms.PropertyGrid"},
			{"System.Windows.Forms.PropertyGridInternal.PropertyGridView", "System.Windows.Forms.PropertyGridInternal.PropertyGridView"},
			{"System.Windows.Forms.Design.PropertyTab", "System.Windows.Forms.Design.PropertyTab" },

			// SubObjects
			{"System.Drawing.Design.ColorEditor+ColorPalette", "System.Drawing.Design.ColorEditor+ColorPalette"},

			{"System.Drawing.Design.UITypeEditor", "System.Drawing.Design.UITypeEditor"},
			{"System.Windows.Forms.Design.DockEditor", "System.Drawing.Design.UITypeEditor"},
			{"System.Windows.Forms.Design.FolderNameEditor", "System.Drawing.Design.UITypeEditor"},
			{"System.Windows.Forms.Design.FileNameEditor", "System.Drawing.Design.UITypeEditor"},
			
			{"System.Windows.Forms.CommonDialog", "System.Windows.Forms.CommonDialog"},
			{"System.Windows.Forms.ColorDialog", "System.Windows.Forms.CommonDialog"},
			{"System.Windows.Forms.FontDialog", "System.Windows.Forms.CommonDialog"},
			{"System.Windows.Forms.PrintDialog", "System.Windows.Forms.CommonDialog"},
		
			{"System.Windows.Forms.Control", "System.Windows.Forms.Control"},
			{"System.Windows.Forms.AxHost", "System.Windows.Forms.AxHost"},
		} ;
	}

	[ComVisibleAttribute(false)]
	internal class ProxyMgr : System.MarshalByRefObject
	{
		private const string ENV_BRANETRA_HOME = "BRANETRA_RTHOME" ;
		/// <summary>
		/// Read from %BRANETRA_RTHOME%. If the variable is unset, the path becomes
		/// "\Robot.NET-Proxies.xml".
		/// </summary>
		private const string XML_TYPES_CONFIG_FILENAME = @"Robot.NET-Proxies.xml" ;

		private Hashtable		m_ProxyTable = null ;
		private XmlConfigReader m_xmlReader = null ;

		public ProxyMgr()
		{
			m_ProxyTable = new Hashtable(20) ;
		}

		/// <summary>
		/// The proxy lives as a COM IUnknown in the window property "PROXY". Returns null when it
		/// is absent or on any exception.
		/// </summary>
		public static IControlProxy GetProxy(Control ctrl)
		{
			IControlProxy p = null;
			try
			{
				IntPtr ptr = WIN32.GetProp(ctrl.Handle, RobotConstants.CTRL_PROXY_ATTRIBUTE);
				if(ptr != IntPtr.Zero)
				{
					p = Marshal.GetObjectForIUnknown(ptr) as IControlProxy;
				}
			}
			catch(Exception e1)
			{
				Trace.Print("ProxyMgr::GetProxy() :Exception " + e1.StackTrace);
			}
			return p;
		}

		/// <summary>
		/// Returns 1 when a proxy is already present or was stored now, -1 otherwise.
		/// </summary>
		public int InitializeProxy(Control Ctrl)
		{
			if ( null == Ctrl)
				return -1;

			// if the proxy already exists for this control
			// then dont create again
			IntPtr ptr = WIN32.GetProp(Ctrl.Handle , RobotConstants.CTRL_PROXY_ATTRIBUTE ) ;
			if(ptr != IntPtr.Zero)
				return 1;

			if ( m_xmlReader == null )
				InitXmlReader() ;
			
			IControlProxy proxy = CreateProxyForType( Ctrl.GetType() ) ?? CreateDefaultProxyInstance( Ctrl.GetType() );
			if ( proxy == null )
				return -1 ;
			try
			{
				// GetIUnknownForObject adds a reference. The window property owns it until
				// OnControlHandleDestroyed releases it.
				ptr = Marshal.GetIUnknownForObject(proxy);  

				if(ptr != IntPtr.Zero)
				{
					// try to store the proxy against the control's window handle
					if ( WIN32.SetProp( Ctrl.Handle , RobotConstants.CTRL_PROXY_ATTRIBUTE , ptr ) )
					{
						Trace.Print("ProxyMgr::InitializeProxy() : Proxy created for " + Ctrl);

						// now try to attach to the control (hook into the events using reflection etc...)
						try
						{
							// A failing Attach is only logged. The proxy stays stored, and the
							// destroy hook below is still added so the property is later removed.
							proxy.Attach( Ctrl ) ;
						}
						catch( Exception e1)
						{
							Trace.Print( "ProxyMgr::Proxy is not catching up the exceptions. bad!!" + e1.Message ) ; 
						}

						// monitor control specific events
						Ctrl.HandleDestroyed += new EventHandler( OnControlHandleDestroyed ) ;

						return 1;
					}
					// The property does not hold the reference, so it is given back.
					Marshal.Release(ptr);
				}
			}
			catch(Exception e1)
			{
				Trace.Print("ProxyMgr::InitializeProxy() :Exception :" + e1.StackTrace);
			}
			
			return -1; 
		}

		/// <summary>
		/// Static, so the removal below matches the delegate added in InitializeProxy. Detach runs
		/// before the property is removed and the reference released.
		/// </summary>
		public static void OnControlHandleDestroyed(object sender, EventArgs e)
		{
			Control c = sender as Control;

			if ( c == null)
				return;

			IControlProxy p = null;
			if ( (p = GetProxy(c)) == null)
				return;

			try
			{
				Trace.Print("ProxyMgr::OnControlHandleDestroy(): Control Handle Destroy called : " + c);

				try
				{
					p.Detach();
				}
				catch ( Exception e1)
				{
					Trace.Print( "ProxyMgr::OnControlHandleDestroy() :Inner Exception " + e1.Message) ;
				}

				c.HandleDestroyed -= new EventHandler( OnControlHandleDestroyed ) ;

				IntPtr ptrProxy = WIN32.RemoveProp(c.Handle, RobotConstants.CTRL_PROXY_ATTRIBUTE);
				if(ptrProxy != IntPtr.Zero)
				{
					int iRefCount = Marshal.Release(ptrProxy); // proxy was AddRefed in InitializeProxy
					Trace.Print("ProxyMgr::OnControlHandleDestroy(): Ref count after releasing proxy ptr: "+iRefCount);
				}
			}
			catch( Exception e1)
			{
				Trace.Print( "ProxyMgr::OnControlHandleDestroy() :Outer Exception " + e1.Message) ;
			}
		}

		private IControlProxy IntGetProxy(Object key)
		{
			if(null == key)
				return null;

			Object obj = m_ProxyTable[key];
			if(null != obj)
				return obj as IControlProxy;
			
			return null;
		}

		/// <summary>
		/// Walks from the control's own type up through its bases. The first configured proxy that
		/// loads wins. The type must be a Control, and the loop ends on reaching Control, so
		/// Control itself is looked up only for a plain Control.
		/// </summary>
		private IControlProxy CreateProxyForType( Type type )
		{
			// traverse thro' the type hierarchy
			// lets see at exactly which level, the ProxyType will be set.
			Type CurrentType = type ;
			IControlProxy proxyType = null;

			do
			{
				if( ! ( CurrentType.IsInterface || CurrentType.IsAbstract ) )
				{
					string AssemblyFile = m_xmlReader.GetAssemblyFileName( CurrentType.ToString() );
					// Assembly entries may contain %VAR% references.
					AssemblyFile = Environment.ExpandEnvironmentVariables( AssemblyFile );
					string ProxyTypeName = m_xmlReader.GetProxyTypeName( CurrentType.ToString() ) ;
					// An empty assembly or proxy name moves on to the base type.
					if ( AssemblyFile != "" && ProxyTypeName != "" )
					{
						Trace.Print("Creating proxy for type " + type + " using assembly file " + AssemblyFile + " and proxy type " + ProxyTypeName );
						proxyType = IntCreateProxyInstance( AssemblyFile , ProxyTypeName );
						if ( proxyType != null )
							return proxyType;
					}

				}
				CurrentType = CurrentType.BaseType ;
			} while( CurrentType.IsSubclassOf( typeof (Control) ) );

			return proxyType ;
		}

		private IControlProxy IntCreateProxyInstance(string AssemblyFile, string TypeToInvoke)
		{
			/* Loading the assembly and creating the instance of propxy type all
			   need to happen in MarshalbyRefObject. We cannot use remoting because
			   of the Security constraint in LoadFrom which we will do later. */
			Assembly assemblyRef = null ;

			// Assembly.Load is tried first for text that contains both "PublicKeyToken" and
			// "Version", whose version dots read as an extension. Other text without a
			// Path.HasExtension extension goes to LoadWithPartialName, and text with an extension
			// goes to LoadFrom. Each failure is only logged.
			bool bPathFormatCorrect = System.IO.Path.HasExtension( AssemblyFile );
			bool bAssemblyFullNameCorrect = AssemblyFile.IndexOf("PublicKeyToken") != -1 ;
			bAssemblyFullNameCorrect &= AssemblyFile.IndexOf("Version") != -1 ;

			try
			{
				if ( bAssemblyFullNameCorrect )
				{
					assemblyRef = Assembly.Load( AssemblyFile );
				}
			}
			catch( Exception e )
			{
				Trace.Print( "CreateProxy::Assembly.Load failed " + e.Message ) ;
			}

			try
			{
				if ( assemblyRef == null && !bPathFormatCorrect )
				{
					assemblyRef = Assembly.LoadWithPartialName( AssemblyFile ) ;
				}
			}
			catch( Exception e )
			{
				Trace.Print( "CreateProxy::Assembly.LoadWithPartialName failed " + e.Message ) ;
			}

			try
			{
				if ( assemblyRef == null  )
				{
					if ( bPathFormatCorrect )
						assemblyRef = Assembly.LoadFrom( AssemblyFile );
				}
			}
			catch( Exception e )
			{
				Trace.Print( "CreateProxy::Assembly.LoadFrom failed " + e.Message ) ;
			}

			try
			{
				if ( assemblyRef == null )
				{
					return null;
				}
				else
				{
					// Case-insensitive type lookup. Gives null if the type is absent or is not an
					// IControlProxy.
					return assemblyRef.CreateInstance( TypeToInvoke , true ) as IControlProxy ;
				}
			}
			catch( Exception e )
			{
				Trace.Print("CreateProxyInstance() could not create proxy instance. Inner exception " + e.Message);
			}
			return null;
		}

		/// <summary>
		/// Uses a proxy class from this assembly, named after the robot control type. CodeBase is a
		/// file URI, which LoadFrom accepts.
		/// </summary>
		private IControlProxy CreateDefaultProxyInstance( Type type )
		{
			string AssemblyFile = this.GetType().Assembly.CodeBase ;

			string ControlType = RobotGeneralUtility.GetRobotControlType( type ) ;		
			IControlProxy p = null ;
			if( ControlType != null )
			{
				ControlType = NormalizeProxyTypeName( ControlType ) ;
				p = IntCreateProxyInstance( AssemblyFile , ControlType );
			}

			return p ;
		}

		/// <summary>
		/// E.g. "System.Windows.Forms.TreeView" becomes "dotNETSpy.Proxy.TreeViewProxy".
		/// </summary>
		private string NormalizeProxyTypeName( string TypeName )
		{
			int pos = TypeName.LastIndexOf( "." ) ;
			string normalizedType = @"dotNETSpy.Proxy." + TypeName.Substring( pos + 1 ) + "Proxy" ;
			return normalizedType ;
		}

		private void InitXmlReader( )
		{
			string TypesDefinitionFile = Environment.GetEnvironmentVariable( ENV_BRANETRA_HOME ) + @"\" + XML_TYPES_CONFIG_FILENAME ;
			m_xmlReader = new XmlConfigReader();
			m_xmlReader.LoadXml( TypesDefinitionFile );
		}
	}
}
