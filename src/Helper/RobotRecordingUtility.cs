using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace dotNETSpy.Helper
{
	//recording control
	[ ComVisibleAttribute(false) ] // this class cannot be visible to COM
	class RobotRecordingUtility
	{
		//----------------------------------------------------------------------
		// Name			:	RecChildCtrlAtPoint
		// Arguments 	:	ctrl, pt, bVisible, ctrlToFind
		// Return Values:	void
		// Description 	:	Function that records child control at a point
		//----------------------------------------------------------------------
		// Our desire is to find a control at the point and if the visibility is true,  continue this process until we find the controls 
		// which are invisible either by setting visibility false or set the size as Zero

		/*
		Control Hierarchies:
		a) First: Find the control at that point. (This point is given). By this control we are able to the visibility of the Top most 
		control.

		b) If the visibility is true for the top most control then check the presence of the child control in this control. If the visibilty 
		is false for the top most control then break from the loop.

		c) If there are child controls then find the child control at that point (point is given) if the visibility for this child control is 
		true , call this method again with the parameter as child control as top most control. 
		*/

		public static void RecChildCtrlAtPoint(Control ctrl,Point pt,ref bool bVisible,ref Control ctrlToFind)
		{
			// The point is in ctrl's client coordinates; GetChildAtPoint checks only direct
			// children.
			Control childCtrl = ctrl.GetChildAtPoint(pt);
			
			if(childCtrl == null )
			{
				// No child under the point makes ctrl itself the result, and bVisible keeps the
				// value the caller passed in.
				ctrlToFind = ctrl;
				return;
			}

			if(childCtrl != null)
			{							
				// Assignment, not comparison: bVisible takes the child's visibility before
				// descending.
				if((bVisible = childCtrl.Visible)==true)	// this is very important check
				{				
					//Try to convert the point from contol's client area to child control's client area
					pt				= ctrl.PointToScreen(pt);
					// The point goes client to screen to child client, so deeper levels get
					// coordinates relative to each child.
					Point childPt	= childCtrl.PointToClient(pt);

					//the transformation didn't work, so the original parent source is to be used.
					if(childPt.X >= 0 && childPt.Y >= 0)
						pt = childPt;
					// A converted point with a negative coordinate is not used.
					RecChildCtrlAtPoint(childCtrl,pt,ref bVisible,ref ctrlToFind);
					
				}
				else 
				{				
					ctrlToFind = ctrl;
					bVisible	= false;
					// A hidden TextBox child still returns the parent but reports it as visible,
					// so EnumerateControls accepts it.
					if(childCtrl is TextBox)		//For Textbox(ReadOnly)
					{
						ctrlToFind=ctrl;
						bVisible=true;
					}
				}
			}
		}

		public static Control EnumerateControls(Control ParentCtrl, Point pt)
		{
			Control.ControlCollection ctrlCollection = ParentCtrl.Controls;
			Control ChildControl = null;
			bool bVisible = false;
		
			// pt must be in screen coordinates; each top-level child converts it to its own client
			// area.
			foreach(Control ctrl in ctrlCollection)
			{
				// Reset per child so a hit in an earlier child's hidden branch cannot carry over.
				bVisible = false;
				if(ctrl.Visible)
				{
					RecChildCtrlAtPoint(ctrl,ctrl.PointToClient(pt),ref bVisible,ref ChildControl);
					if (ChildControl != null )
					{
						// A result from a child whose hit ended on an invisible control is ignored
						// and the next child is tried.
						if(bVisible)
							return ChildControl;			
					}
				}
			}
			return null;
		}
	}
}
