using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using dotNETSpy.Proxy;

namespace dotNETSpy.Helper
{
	/////////////////////////////////////////////////////////////////////////////
	// Utility class that provides access the properties of a control 
	/////////////////////////////////////////////////////////////////////////////
	// This class provides access to the properties of a control:

	// This class is accessing only the public members of the control, 
	// and some 'pre-defined' (properties that we are adding to the control) public members

	[ ComVisibleAttribute(false) ] // The classes are not usable from COM.
	public class PropertyUtility
	{
		// Data Members
		private const string PROPNAME_MODULEFILENAME = "ModuleFileName";
		//-------------------------------------------------------------------------------
		// Name			: GetProperties
		// Arguments	: c
		// Return Values: string
		// Description  : returns the property names of the object, one per line
		//-------------------------------------------------------------------------------
			
		public static string GetProperties(object c)
		{	
			// Returns an empty string for a type with no public properties and for any reflection
			// failure.
			string PropVal="";			
			try
			{
				Type theType			= c.GetType();
				PropertyInfo[] props	= theType.GetProperties();
				if(props.Length == 0)
					return PropVal;

				foreach(PropertyInfo prop in props)
					PropVal = PropVal + prop.Name + "\r\n";
			}
			catch(Exception e )
			{
				Trace.Print("PropertyUtility::GetProperties()-> Exception is :" + e.Message);
			}
			return PropVal;
		}

		//----------------------------------------------------------------------
		// Name			:	GetProperties
		// Arguments 	:	c
		// Return Values:	string[]
		// Description 	:	Function that returns properties of the control
		//----------------------------------------------------------------------
		public static string[] GetProperties(Control c)
		{			
			// Null, not an empty array, is returned when there are no properties or reflection
			// fails.
			string[] PropVal = null;
			try
			{
				Type theType			= c.GetType();
				PropertyInfo[] props	= theType.GetProperties();
				if(props.Length == 0)
					return PropVal;

				PropVal				= new string[props.Length];
				int indx			= 0;
				foreach(PropertyInfo prop in props)
					PropVal[indx++] = prop.Name;
			}
			catch(Exception e )
			{
				Trace.Print("PropertyUtility::GetProperties()-> Exception is :" + e.Message);
			}
			return PropVal;
		}
	
		//----------------------------------------------------------------------
		// Name			:	GetProperty
		// Arguments 	:	c, Property, PropVal, PropType
		// Return Values:	int
		// Description 	:	Function that returns properties
		//----------------------------------------------------------------------
		/// <summary>gets the value and the type of a property of the control</summary>
		public static int GetProperty(object c   , string Property, out string PropVal, out string PropType)
		{	
			// The out strings are empty on every failure path.
			PropVal = PropType = "";
			try
			{
				// Error code from the lookup: 60103 for no such property, 60001 for a null value,
				// -1 when the lookup throws, 1 otherwise.
				int  nErr = 1;
				object propVal =  GetPropertyValue(c , Property , out nErr);
				// A null value returns the lookup's error code instead of -1.
				if(propVal == null)
					return nErr;

				PropVal  = GetPropertyValue(propVal);
				PropType = propVal.GetType().ToString();

				return 1;
			}
			catch(Exception e )
			{
				Trace.Print("PropertyUtility::GetProperty() ->Exception :" + e.Message);
			}
	
			return -1;
		}

		//----------------------------------------------------------------------
		// Name			:	GetPropertyValue
		// Arguments 	:	c, Property
		// Return Values:	object
		// Description 	:	Function that returns the property value of the object
		//----------------------------------------------------------------------
		/// <summary>get the property value</summary>
		public static object GetPropertyValue(object c , string Property)
		{
			int  PropErr = 0;
			return GetPropertyValue(c , Property , out PropErr);
		}
		//----------------------------------------------------------------------
		// Name			:	GetPropertyValue
		// Arguments 	:	c, Property, PropErr
		// Return Values:	object
		// Description 	:	Function that returns the property value
		//----------------------------------------------------------------------
		/// <summary>get the property value</summary>
		public static object GetPropertyValue(object c , string Property  , out int PropErr)
		{
			// The pseudo property ModuleFileName is checked before reflection, so it hides any
			// real property with that name.
			PropErr = 1;
			object PropVal = null;
			if(GetPredefinedPropertyValue(c , Property , out PropVal))
				return PropVal;

			try
			{
				Type ObjType			= c.GetType();
				// GetProperty throws on ambiguous names such as indexers or shadowed properties;
				// the catch then returns null with PropErr -1.
				PropertyInfo objPropInfo= ObjType.GetProperty(Property);
				if(objPropInfo == null)
				{
					// 60103 means the property does not exist; SetProperty uses the same code.
					PropErr = PropertyErrorConstants.PROPERR_UNKNOWNPROPERTY;
					return null;
				}

				object objRet			= ObjType.InvokeMember(Property, 
					BindingFlags.GetProperty, 
					null, 
					c, 
					null);
					
				// A property that exists but holds null is reported as 60001.
				if(objRet == null)
					PropErr = PropertyErrorConstants.PROPERR_HASNOVALUE;

				return objRet;
			}
			catch(Exception e)
			{
				Trace.Print("WindowProxy::GetPropertyValue( ).Exception " + e.Message);
				PropErr = -1;
			}
			return null;
		}

		//----------------------------------------------------------------------
		// Name			:	EnumPropertyLegalValues
		// Arguments 	:	ctrl, Property
		// Return Values:	string[]
		// Description 	:	Function that enumerates the property legal values
		//----------------------------------------------------------------------
		public static string[] EnumPropertyLegalValues(object ctrl , string Property)
		{
			object propValue = GetPropertyValue(ctrl,Property );
			if(propValue != null)
				return EnumPropertyLegalValues(propValue);

			return null;
		}
		//----------------------------------------------------------------------
		// Name			:	EnumPropertyLegalValues
		// Arguments 	:	PropValue
		// Return Values:	string[]
		// Description 	:	Function that enumerates the property legal values
		//----------------------------------------------------------------------
		public static string[] EnumPropertyLegalValues(object PropValue)
		{
			string[] arrPropNames = null;
			if(PropValue == null)
				return arrPropNames;

			Type propType = PropValue.GetType();

			try
			{
				// Do not show all colors when we see a 'Color' type , instead just show R,G,B
				if(propType == typeof(Color))
					return arrPropNames;

				// For 'Cursor' , show 'Cursors' only
				if(propType == typeof(Cursor))
					propType = typeof(Cursors);

				if(propType.IsEnum)
				{
					// The names come from the value's actual type, which is the enum type when
					// propType is an enum.
					Array propVals = Enum.GetNames(PropValue.GetType());
					arrPropNames = new string[propVals.Length];
					for(int indx = propVals.GetLowerBound(0); indx < arrPropNames.Length; indx++)
						arrPropNames[indx] = propVals.GetValue(indx).ToString().Trim();	
				}
				else if(propType.IsClass || propType.IsValueType)
				{
					// For other types the legal values are their public static properties, such as
					// the named members of a struct.
					PropertyInfo[] props = propType.GetProperties(BindingFlags.Static|
						BindingFlags.Public);
					arrPropNames = new string[props.Length];
					for(int indx = 0;indx < props.Length ; indx++)
						arrPropNames[indx] = props[indx].Name;	
				}
			}
			catch(Exception e)
			{
				Trace.Print("EnumPropertyNames(): " + e.Message);
			}
			return arrPropNames;
		}

		//----------------------------------------------------------------------
		// Name			:	SetProperty
		// Arguments 	:	obj, PropName, PropValue
		// Return Values:	int
		// Description 	:	Function that sets the property 
		//----------------------------------------------------------------------
		public static int SetProperty(object obj , string PropName, object PropValue)
		{
			Type objType			 = obj.GetType();
			PropertyInfo propInfo	 = objType.GetProperty(PropName);

			if(propInfo == null)
				return PropertyErrorConstants.PROPERR_UNKNOWNPROPERTY;

			if(propInfo.CanWrite == false)
				return PropertyErrorConstants.PROPERR_READONLY;

			try
			{
				object val   = PropValue;
				if(propInfo.PropertyType.IsEnum && PropValue != null)
					val = GetEnumValue(propInfo.PropertyType,PropValue);
				val			 = FormatPropertyValue(propInfo.PropertyType,val);
				Trace.Print("SetProperty: Prop:"+ PropName + " Value:" + val);

				try
				{
					propInfo.SetValue(obj,val	, null);
				}
				catch(Exception )
				{
					// The second attempt goes through InvokeMember with the same value; any
					// exception from it ends in 60102.
					Trace.Print("PropertyInfo:SetValue failed.Trying with Type::InvokeMember...");
					objType.InvokeMember(PropName,
						System.Reflection.BindingFlags.SetProperty,null,
						obj,
						new object[]{val});
				}
				return 1;
			}
			catch(Exception e )
			{
				Trace.Print("PropertyUtility::SetProperty(): Exception " + e.Message);
			}
			return PropertyErrorConstants.PROPERR_INVALIDDATATYPE;
		}

		//----------------------------------------------------------------------
		// Name			:	GetEnumValue
		// Arguments 	:	EnumType, EnumValue
		// Return Values:	object
		// Description 	:	Function that gets the enum value
		//----------------------------------------------------------------------
		private static object GetEnumValue(Type EnumType,object EnumValue)
		{
			Array arrVals = Enum.GetValues(EnumType);
			for(int indx = 0 ; indx < arrVals.Length ; indx++)
			{
				object val  = arrVals.GetValue(indx);
				// handle case of enums where instead of the 'Named" enums, a number
				// is returned .Eg - 13 for StartPosition

				int    iVal = (int)val;

				Trace.Print("GetEnumValue:val:" + val.ToString()  + " EnumValue:" + EnumValue.ToString());

				// Matches either the member name, as in "Manual", or its numeric text, so recorded
				// numbers still resolve.
				if(val.ToString() == EnumValue.ToString() || iVal.ToString() == EnumValue.ToString())
				
					return Enum.Parse(EnumType,iVal.ToString(),false);
			}
			// A flags enum also takes a combination, as in "Top, Left" or its number.
			if(EnumType.IsDefined(typeof(FlagsAttribute), false))
				return Enum.Parse(EnumType,EnumValue.ToString(),false);
			return null;
		}

		//----------------------------------------------------------------------
		// Name			:	FormatPropertyValue
		// Arguments 	:	PropType, PropValue
		// Return Values:	object
		// Description 	:	Function that formats the property values
		//----------------------------------------------------------------------
		private static object FormatPropertyValue(Type PropType,object PropValue)
		{							
			// A null value converts to an empty string here.
			string val	= Convert.ToString(PropValue);
			if(PropType.IsPrimitive)
			{
				try
				{
					// "1" or the text of true, in any case, gives true.
					if(PropType == typeof(bool))
						return val == "1" || string.Compare(val, bool.TrueString, true) == 0;
					else if(PropType == typeof(char))
						return char.Parse(val);
				}
				catch(Exception e)
				{
					Trace.Print("FormatpropertyValue::SetValue:Exception :" + e.Message);
				}
			}

			// Other primitives are returned unchanged and left to SetValue to convert or reject.
			return PropValue;
		}

		//----------------------------------------------------------------------
		// Name			:	GetPredefinedPropertyValue
		// Arguments 	:	obj, Property, PropVal
		// Return Values:	bool
		// Description 	:	Function that gets the predefined property values
		//----------------------------------------------------------------------
		/// <summary>gets the value of properties that we have added over the control's publicm properties</summary>
		private static bool GetPredefinedPropertyValue(object obj , string Property , out object PropVal)
		{
			PropVal = null;
			Type objType			= obj.GetType();
			try
			{
				// Returns the file path of the assembly that defines the control's type.
				if(PROPNAME_MODULEFILENAME == Property)
				{
					PropVal = objType.Assembly.Location;				
					return true;
				}			
			}
			catch(Exception)
			{
			}
			return false;
		}
		//----------------------------------------------------------------------
		// Name			:	GetPropertyValue
		// Arguments 	:	PropValue
		// Return Values:	string
		// Description 	:	Function that gets the  property values
		//----------------------------------------------------------------------
		/// <summary>Private function that return the property value in string form </summary>
		private static string GetPropertyValue(object PropValue)
		{
			if(PropValue == null)
				return "";

			string retVal = "";
			try
			{
				Type theType = PropValue.GetType();
				// Colors are rendered as tab-separated R, G and B bytes, e.g. "255\t0\t0" for red.
				if(PropValue is System.Drawing.Color)
				{
					object r = theType.InvokeMember("R", 
						BindingFlags.GetProperty, 
						null, 
						PropValue, 
						null);
					object g = theType.InvokeMember("G", 
						BindingFlags.GetProperty, 
						null, 
						PropValue, 
						null);					
					object b = theType.InvokeMember("B", 
						BindingFlags.GetProperty, 
						null, 
						PropValue, 
						null);					
				
					retVal = r.ToString() + "\t" + g.ToString() + "\t" + b.ToString();
				}
				else if(PropValue is System.Windows.Forms.Cursor )
				{
					// Takes the text after the first colon and drops the last character, e.g.
					// "[Cursor: Default]" becomes "Default".
					string cur = PropValue.ToString();
					retVal		= cur.Substring(cur.IndexOf(":")+1);
					retVal		= retVal.Substring(0,retVal.Length -1).Trim();
				}
				else
				{
					// IList items are listed one per line using ToString; a null item throws and
					// the catch returns what was built so far.
					if(PropValue is IList )
					{
						IList coll = PropValue as IList;
						foreach(object val in coll)
							retVal += val.ToString() + "\r\n";					
					}
					else if(PropValue is ICollection)// this can be an array also
					{
						ICollection coll = PropValue as ICollection;
						if(coll.Count > 0 )
						{
							foreach(object item in coll)
							{
								// Items of other collections are shown by their default property
								// value when they have one.
								PropertyDescriptor pd = TypeDescriptor.GetDefaultProperty(item);
								object defVal = null;
								if(pd != null)
									defVal = pd.GetValue(item);

								retVal += defVal == null?item.ToString():defVal.ToString();
								retVal += "\r\n";
							}
						}
						else
							retVal = PropValue.ToString();
					}
					else
						retVal = PropValue.ToString();
				}
			}
			catch(Exception )
			{		
			}
			return retVal;
		}
	}	// end of class PropertyUtility
}
