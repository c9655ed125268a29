using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace dotNETSpy.Proxy
{
	/// <summary>
	/// All proxy objects shall implement this interface for the controller to talk to them.
	/// </summary>
	[ComVisible(false)]
	public interface IControlProxy 
	{
		/// <summary>
		///	This function is called by the controller to attach a control to its proxy.
		/// </summary>
		/// <param name="c">The control that is to be encapsulated.</param>
		void Attach(Control c);

		/// <summary>
		///	This function is called by the controller to detach a control from its proxy.
		/// </summary>
		void Detach();
		
		/// <summary>
		///	This function is called by the controller to get the parent of the control
		/// represented by the proxy.
		/// </summary>
		Control GetParent();

		/// <summary>
		///	This function is called by the controller to enumerate all properties supported by
		/// the control.
		/// </summary>
		/// <returns>The string array of all properties.</returns>
        string[] GetPropertyNames();

		/// <summary>
		/// Returns the values the property may take. A null result is treated by the caller as no
		/// values.
		/// </summary>
		string[] EnumPropertyLegalValues(string Property);

		/// <summary>
		///	This function is called by the controller to get a specific property and its value on a 
		/// control represented by a proxy.
		/// If PropVal is null, then all properties are returned seperated by \t.
		/// </summary>
		/// <param name="Property">The name of the property.</param>
		/// <param name="PropVal">The value read by the controller.</param>
		/// <param name="PropType">The type of the property.</param>
		/// <returns>An integer value to indicate success or failure.</returns>
		int GetPropertyInfo(string Property, out string PropVal, out string PropType);


		/// <summary>
		///	This function is called by the controller to set a specific property on a 
		/// control represented by a proxy.
		/// </summary>
		/// <param name="PropName">The propertyName.</param>
		/// <param name="PropValue">The propertyValue.</param>
		/// <returns>An integer value to indicate success or failure.</returns>
		int SetProperty(string PropName, object PropValue);
 
        /// <summary>
        /// This function returns the object Data Tests that are registered for the control
        /// </summary>
        int RegisterDataTests([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] out object[] DataTests);
		
        /// <summary>
        /// This is for returning the recognition string from the datastore if any or pull out the recognition data.
        /// </summary>
		string GetActionData(MouseInfo mi, ref int ActionType);

		/// <summary>
		/// Gets the playback points for the given control.
		/// </summary>
		/// <param name="Actionstr">The action string to be played back.</param>
		/// <param name="Action">The type of the action.</param>
		/// <param name="ptStart">The start point. The (x,y) points are relative to the parent.</param>
		/// <param name="ptEnd">The end point. The (x,y) points are relative to the parent</param>
		/// <returns>The error code indicating whether the result is successful or something has gone wong. 
		/// It returns the ActionString.Length for the text fields. </returns>
		int GetPlaybackPoints(string Actionstr, int Action, out Point ptStart, out Point ptEnd);

        /// <summary>
        /// This will be used to send an action to the Control manually.
        /// Currently used only by the string grid.
        /// </summary>
        /// <param name="Actionstr">The action string that will be send that will be send</param>
        /// <param name="Action">The Type of action (ActionType Type)</param>
        /// <returns>The contorl is 0 if successful -1 when Error.</returns>
		int PlaybackAction(string Actionstr,int Action);
        
        /// <summary>
        /// Gets the object data of the control for the given data test.
        /// </summary>
		string GetObjectData(int DataTest,ref int Format);
	}
}
