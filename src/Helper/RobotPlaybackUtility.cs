using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace dotNETSpy.Helper
{		
	/////////////////////////////////////////////////////////////////////////////
	//	This class provides helper functions for the recognition and playback 
	//	operations.
	/////////////////////////////////////////////////////////////////////////////
	[ ComVisibleAttribute(false) ] // this class is not usable from COM.
	class RobotPlaybackUtility
	{		
		// Data Members
		private static RecogInfo	g_RecInfo;
		private static Control		g_Ctrl		= null;
		private static int			m_Ret		= -1;

		///////////////////////////////////////////////////////////////////////// 
		//	The 'Expected' control is typcially provided by the callee. 
		//
		//	We first enumerate .NET controls looking for this control. If the 
		//	'Expected' control is not basd on .NET the enumeration will not find
		//	this control. We then enumerate the controls in the Windows Hierarchy
		//	The first such control that matches the recognition info is returned
		//
		//	If both the processes - One that contains the 'Parent' and other that
		//	contains the the controls is from .NET , we then resort to a 
		//	recursive search of .NET controls	
		/////////////////////////////////////////////////////////////////////////
		public static Control GetCtrlFromRecInfo(Control CtrlParent ,RecogInfo recinfo)
		{
			Trace.Print("GetCtrlFromRecInfo()::FindControl using recstr :Type=" + recinfo.RobotType + ";\\;Name=" + recinfo.Name + " Text:" + recinfo.Text);

			// The parent itself is returned if it matches by type and by name, by text, or by both
			// being unnamed.
			if(RobotGeneralUtility.GetRobotControlType(CtrlParent.GetType()) == recinfo.RobotType)
			{
				if((recinfo.Name == string.Empty && recinfo.Text == string.Empty && CtrlParent.Name == string.Empty)
				   || (recinfo.Name != string.Empty && recinfo.Name == CtrlParent.Name)
				   || (recinfo.Text != string.Empty && recinfo.Text == CtrlParent.Text))
				{				
					return CtrlParent;	
				}			
			}
			
			
			// Direct managed children are checked first, the cheapest search.
			Trace.Print("GetCtrlFromRecInfo::FindControl Level 1: Enumeration of .NET Controls");
			Control.ControlCollection ctrlCollection = CtrlParent.Controls;
			foreach(Control Ctrl in ctrlCollection)
			{
				if(DoesControlMatchRecinfo(Ctrl,recinfo))
					return Ctrl;
			}

			
			
			// Native child windows are checked next; each one still must map to a managed control
			// in some app domain.
			Trace.Print("GetCtrlFromRecInfo::FindControl Level 2: Enumeration of Windows Controls");
			Control CtrlToFind = null;
			if((CtrlToFind = FindChildControlInWindowsHierarchy(CtrlParent,recinfo)) != null)
				return CtrlToFind;



			// Last resort: a depth-first search of all managed descendants.
			Trace.Print("GetCtrlFromRecInfo::FindControl Level 3: Recursive Enumeration of .NET Controls");
			CtrlToFind		= FindControl(CtrlParent,recinfo);
			if(CtrlToFind == null)
				Trace.Print("GetCtrlFromRecInfo::FindControl Level 3: Recursive Enumeration of .NET Controls. Failed to find the control after all enumerations");

			return CtrlToFind;
		}
		
		//----------------------------------------------------------------------
		// Name			:	FindChildControlInWindowsHierarchy
		// Arguments 	:	parent, recinfo
		// Return Values:	Control
		// Description 	:	Function that finds child control in windows 
		//					hierarchy
		//----------------------------------------------------------------------
		private static Control FindChildControlInWindowsHierarchy(Control parent,RecogInfo recinfo)
		{
			// State for EnumChildProc is held in static fields, so two concurrent searches would
			// interfere.
			g_Ctrl		= null;
			m_Ret		= -1;
			g_RecInfo   = recinfo;
		
			try
			{
				WIN32.EnumWindowsProc callback = new WIN32.EnumWindowsProc(EnumChildProc);
				WIN32.EnumChildWindows	(parent.Handle , callback,parent.Handle);  
			}
			catch(Exception)
			{
			}
			g_RecInfo		= RecogInfo.Empty;
			// g_Ctrl is overwritten on every callback, so it is trusted only when m_Ret shows a
			// match stopped the walk.
			Control retCtrl =  m_Ret == 1?g_Ctrl:null;
			g_Ctrl			= null;
			m_Ret			= -1;

			return retCtrl;
			
		}
		//----------------------------------------------------------------------
		// Name			:	EnumChildProc
		// Arguments 	:	hWnd, lParam
		// Return Values:	bool
		// Description 	:	Helper function for FindChildControlInWindowsHierarchy
		//----------------------------------------------------------------------
		private static bool EnumChildProc(IntPtr hWnd , IntPtr lParam)
		{
			ControlFinder ctrlFinder	= new ControlFinder();
			 g_Ctrl						=  ctrlFinder.FindControl(hWnd);
			
			try
			{
				IntPtr parent			= WIN32.GetParent(hWnd);
				// Only direct children of the searched parent match; returning false stops
				// EnumChildWindows.
				if(g_Ctrl != null && parent == lParam && DoesControlMatchRecinfo(g_Ctrl,g_RecInfo) )
				{				
					m_Ret	= 1;
					return false;
				}
			}
			catch(Exception e )
			{
				Trace.Print("RobotPlaybackUtility::EnumChildProc: Exception " + e.Message);

			}
			return true;
		}
		//----------------------------------------------------------------------
		// Name			:	FindControl
		// Arguments 	:	parent, recinfo
		// Return Values:	Control
		// Description 	:	Function that finds control
		//----------------------------------------------------------------------
		private static Control FindControl(Control parent,RecogInfo recinfo)
		{			
			Control.ControlCollection ctrlCollection = parent.Controls;
			foreach(Control Ctrl in ctrlCollection)
			{
				Control CtrlToFind = null;
				if(DoesControlMatchRecinfo(Ctrl,recinfo))
					return Ctrl;
				
				// A child's subtree is searched before its later siblings, so a deep match can win
				// over a later direct child.
				if(Ctrl.HasChildren)
					 CtrlToFind		= FindControl(Ctrl,recinfo);				
				if(DoesControlMatchRecinfo(CtrlToFind,recinfo))
					return CtrlToFind;
			}
			return null;
		}
		/////////////////////////////////////////////////////////////////////////
		// DoesControlMatchRecinfo
		//
		// Description : This function return true when the following things 
		//				 are satisfied:
		//					1. The control name is an exact match
		//					2. The z-order of the control is an exact match
		//					3. The control type is an exact match
		//					4. The text of the control is an exact match
		/////////////////////////////////////////////////////////////////////////
		private static bool DoesControlMatchRecinfo(Control CtrlToFind, RecogInfo recinfo)
		{
			bool NameMatch			= false;
			bool TypeMatch			= false;
			bool IndexMatch			= false;

			// Without a name, matching relies on the recorded index; an index of -1 then drops the
			// index check.
			bool NameAvailable		= recinfo.Name!=null&&recinfo.Name != "";
			bool IndexAvailable		= recinfo.Index > -1;

			try
			{
				if(!NameAvailable)
				{
					NameMatch = true;
					IndexAvailable = true;

					// With || this condition is true for any text value, so only the index value
					// decides here.
					if(recinfo.Text != null || recinfo.Text != "")
					{
						if(recinfo.Index == -1)
							IndexAvailable = false;
					}
				}
				
				// IndexMatch starts true only when no index is to be checked.
				IndexMatch = !IndexAvailable;
				if(CtrlToFind == null )
					return false;
			
				if(NameAvailable && recinfo.Name == CtrlToFind.Name)
				{				
					NameMatch = true;
				}

				if(!NameMatch)
					return false;

				if(IndexAvailable && CtrlToFind.Parent != null)
				{				
					
					if(RobotGeneralUtility.GetChildIndex(CtrlToFind) == recinfo.Index)			
					{						
						IndexMatch = true;
					}
				}

				if(!NameMatch || !IndexMatch )
					return false;
			
				// An empty recorded robot type leaves TypeMatch false, so such a control never
				// matches.
				if(recinfo.RobotType != string.Empty 
					&& RobotGeneralUtility.GetRobotControlType(CtrlToFind.GetType()) == recinfo.RobotType )						
				{									
					TypeMatch = true;			
				}
	
				// True when no text was recorded or the text is equal; a recorded text that
				// differs fails the match.
				bool bTextEmpty			=	recinfo.Text == null || recinfo.Text == string.Empty;
				if(!bTextEmpty && CtrlToFind.Text == recinfo.Text)
				{									
					bTextEmpty = true;			
				}

				// Non-short-circuit & is harmless here since all values are already computed.
				return NameMatch & TypeMatch & IndexMatch & bTextEmpty;
			}
			catch(Exception)
			{
			}
			return false;
		}	
	}
}
