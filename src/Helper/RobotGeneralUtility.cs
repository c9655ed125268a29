using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace dotNETSpy.Helper
{
	//this class provides the general utilities
	[ ComVisibleAttribute(false) ] // this class cannot be used by COM
	class RobotGeneralUtility
	{
		// Data Members
		private static StringDictionary m_TypeDic = new StringDictionary();
		/// <summary>
		/// The table is filled once on first use and never reloaded.
		/// </summary>
		private static bool				m_bTypesLoaded = false;
		private const int TYPE_PREDECESSOR_LEVEL = 1;
		
		//----------------------------------------------------------------------
		// Name			:	LoadTypes
		// Arguments 	:	void
		// Return Values:	bool
		// Description 	:	Function that loads types into a hash table
		//----------------------------------------------------------------------
		public static bool LoadTypes()
		{
			// Types is a two-column table: column 0 holds the .NET type full name, column 1 the
			// robot type.
			int indx  =  RobotControlTypes.Types.GetLowerBound(0);
			int count =  RobotControlTypes.Types.GetLength(0);
			
			// ideally, the specific object types must be loaded into this string, 
			// but each window must also register its type as one would! 
			try
			{	
				for(int count2 = indx ; count2 < count; count2++ )
				{
					// Duplicate type names keep their first mapping.
					if(!m_TypeDic.ContainsKey(RobotControlTypes.Types[count2,0]))
						m_TypeDic.Add(RobotControlTypes.Types[count2,0] , RobotControlTypes.Types[count2,1]);
				}
				m_bTypesLoaded	= true;
			}
			catch(Exception e)
			{
				Trace.Print("RobotGeneralUtility::LoadTypes() Exception :" + e.Message);
				return false;
			}

			return true;
		}

		//----------------------------------------------------------------------
		// Name			:	GetRobotControlType
		// Arguments 	:	CtrlType
		// Return Values:	string
		// Description 	:	Function that gets the robot control type
		//----------------------------------------------------------------------
		/// <summary>returns the 'robot' type of the control </summary>
		/// <param name="CtrlType"> control's .NET type</param>
		public static string GetRobotControlType(Type CtrlType)
		{		
			if(!m_bTypesLoaded)	
				LoadTypes();	// load the types information into a hash table.		
			
			// StringDictionary lookups ignore case and return null for a missing key.
			string ctype = m_TypeDic[CtrlType.ToString()];
			if(ctype == null || ctype == "")
			{			
				// The hash table does not have this type. We will now find out what
				// the type's base type or any of the parent classes through the inheritance
				// hierarchy. So if we are looking for "Console" window type, it will not
				// be found in the hash table. However, 'Form' is also a console, so we now
				// look for the base class for 'Console' and find that it is 'Form', so
				// we now return the robot type for the 'Form'

				string PossibleCtrlTypesList = "";
				// Produces a comma list from the type up its base chain, nearest first, so the
				// closest mapped base type wins.
				GetAllBaseTypes(CtrlType , ref PossibleCtrlTypesList);				
                string[] Types =	PossibleCtrlTypesList.Split(new char[]{','});
				foreach(string type in Types)
				{
					ctype = m_TypeDic[type];	
					if(ctype != null)
						break;
				}					
			}
			// Null when neither the type nor any base type is mapped.
			return ctype;
		}

		//----------------------------------------------------------------------
		// Name			:	GetTypePredecessor
		// Arguments 	:	CurType, levelOfOccurrence
		// Return Values:	string
		// Description 	:	Function that returns the control type predecessor
		//----------------------------------------------------------------------
		/// <summary>returns the Windows Forms base type of the type at the given level</summary>
		/// <param name="CurType"> control's .NET type</param>
		/// <returns>the base type name if found. Else an empty string is returned</returns>
		public static string GetTypePredecessor(Type CurType, int levelOfOccurrence)
		{						
			string PossibleCtrlTypesList = "";
			GetAllBaseTypes(CurType , ref PossibleCtrlTypesList);
			string[] Types =	PossibleCtrlTypesList.Split(new char[]{','});
			// Counting starts at 1, so level 1 is the nearest base type whose name contains
			// System.Windows, which may be the type itself.
			int Lvl = TYPE_PREDECESSOR_LEVEL;
			foreach(string type in Types)
			{				
				//if the type contains the name "System.Windows", then this is a Windows 
				//Forms control, else,this is the class that inherits from the BaseWindow,BaseStructure etc.
				if(type.IndexOf("System.Windows") != -1)
				{		// found it in system assembly and at correct level						
					if(Lvl++ == levelOfOccurrence)
						return type;
				}
			}
			// An empty string means fewer matching framework types than the requested level.
			return "";
		}

		//----------------------------------------------------------------------
		// Name			:	GetImmediateTypePredecessor
		// Arguments 	:	CurType
		// Return Values:	string
		// Description 	:	Function that returns the immediate predecessor to the 
		//					current type
		//----------------------------------------------------------------------
		/// <summary>For a NON-Microsoft ctrl this function will return the immediate predecessor to it</summary>
		public static string GetImmediateTypePredecessor(Type CurType)
		{			
			return GetTypePredecessor(CurType,TYPE_PREDECESSOR_LEVEL);
		}
		//----------------------------------------------------------------------
		// Name			:	GetChildIndex
		// Arguments 	:	CtrlToFind
		// Return Values:	int
		// Description 	:	Function that returns the child index
		//----------------------------------------------------------------------
		/// <summary>Find index of child for any control</summary>
		public static int GetChildIndex(Control CtrlToFind)
		{
			Control parent = CtrlToFind.Parent;
			// A control with no parent always gets index 0.
			if(parent == null)
				return 0;

			// Counting starts at -1, so the first matching sibling gets 0; only siblings with the
			// same robot type and the same name count, or all same-type siblings when the control
			// has no name.
			int index = -1;
			try
			{
				string CtrlType = GetRobotControlType(CtrlToFind.GetType());
			
				string strControlType;
				foreach(Control ctrl in parent.Controls)
				{
					strControlType = GetRobotControlType(ctrl.GetType());
					if(CtrlType != strControlType)
						continue;

					if(ctrl.Name == CtrlToFind.Name || CtrlToFind.Name == string.Empty )
						index += 1;
				
					if(CtrlToFind == ctrl)
						break;
				}
			}
			catch(Exception ){}
			// Stays at the last count reached if an exception is thrown while walking the
			// siblings.
			return index;
		}

		//----------------------------------------------------------------------
		// Name			:	GetAllBaseTypes
		// Arguments 	:	CurType, Types
		// Return Values:	void
		// Description 	:	Function that gets all the control base types
		//----------------------------------------------------------------------
		private static void GetAllBaseTypes(Type CurType, ref string Types)
		{
			// The walk stops below Component, MarshalByRefObject and object, so those never enter
			// the list or the lookup.
			if(CurType == null || CurType.IsPrimitive || CurType.IsInterface || 
				CurType == typeof(MarshalByRefObject) || 
				CurType == typeof(object) || 
				CurType == typeof(Component))
				return;

			// FullName is used so the names match the keys of the type table.
			Types =	Types == "" ? CurType.FullName : Types + "," + CurType.FullName;				
			GetAllBaseTypes(CurType.BaseType,ref Types);				
		}
	}
}
