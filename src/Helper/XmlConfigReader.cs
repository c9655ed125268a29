using System;
using System.Xml;
using System.Runtime.InteropServices;

namespace dotNETSpy.Helper
{
	// Summary:
	//		Parses config xml file and handles queries for proxy assembly types and dll filenames.
	//		Internal to the File
	[ComVisible(false)]
	internal class XmlConfigReader
	{
		private XmlDocument m_doc = null;

		// Constants
		private const string NODE_ASSEMBLY_NAME = "assembly";
		private const string ATTRIB_CODEBASE    = "CODEBASE";
		private const string ATTRIB_PROXY_TYPE  = "TYPE"; 
		private const string ATTRIB_NAME        = "NAME"; 

		/*
		 * Function : GetElementByName
		 * Description: Helper function that parses the loaded xml document
		 * for a custom control of name "Type", and returns to the 
		 * corresponding XML node
		 * Input:
		 *			Type - Name of the Custom Control
		 * Returns: Xml Node containing details for that control 
		 * */ 
		private XmlNode GetElementByName(string Type)
		{
			// Type is spliced into the XPath literal as is, so a name containing a single quote
			// makes the expression invalid and SelectSingleNode throws; callers catch that and
			// return an empty string.
			return m_doc.SelectSingleNode("/types/type[@NAME='" + Type + "']");
		}

		/*
		 * Function : GetAssemblyNodeForType
		 * Description: Helper function that parses the loaded xml document
		 *				for a specified Type, and gets the assembly node
		 *				for that type.
		 * Input:
		 *			Type - Name of the control
		 * Returns: XmlNode containing the assembly information for the Type
		 * */  
		private XmlNode GetAssemblyNodeForType(string Type)
		{
			XmlNode node = GetElementByName(Type);
			if (node == null)
				return null; 

			// Only the first assembly element under the type is used; any further ones are
			// ignored.
			XmlNodeList child = ((XmlElement)(node)).GetElementsByTagName(NODE_ASSEMBLY_NAME);

			return child[0];
		}

		/*
		 * Function : GetAssemblyFileName
		 * Description: Returns the assembly file name for a specified control type
		 *				as retreived from the Xml file
		 * Input:
		 *			Type - Name of the control
		 * Returns: File Name of the proxy dll for the control
		 * */ 
		public string GetAssemblyFileName(string Type)
		{
			// Before a successful LoadXml every lookup answers with an empty string rather than
			// throwing.
			if (m_doc == null)
				return "";
			
			string value = "";
			try
			{
				XmlNode elem = GetAssemblyNodeForType(Type);
				if ( elem == null)
					return value;
				
				if(elem.Attributes.Count ==0)
					return value;
				
				// Returns an empty string when the type is absent or its assembly element has no
				// attributes; a missing CODEBASE attribute throws inside the try and also ends as
				// an empty string.
				value = elem.Attributes[ATTRIB_CODEBASE].Value;
			}
			catch( Exception ex)
			{
				Trace.Print("DNXmlReader::GetAssemblyFileName(): Exception " + ex.Message);
			}
			return value;
		}

		/*
		 * Function : GetProxyTypeName
		 * Description: Returns the type as represented in the config file
		 * Input:
		 *			Type - Name of the control
		 * Returns: Name of the proxy type for the control
		 * */  
		public string GetProxyTypeName(string Type)
		{
			if (m_doc == null)
				return "";
			
			string value = "";
			try
			{
				XmlNode elem = GetAssemblyNodeForType(Type);
				if ( elem == null)
					return value;
				
				if(elem.Attributes.Count ==0)
					return value;
				
				// Same rules as GetAssemblyFileName, reading the TYPE attribute instead of
				// CODEBASE.
				value = elem.Attributes[ATTRIB_PROXY_TYPE].Value;
			}
			catch( Exception ex)
			{
				Trace.Print("DNXmlReader::GetProxyTypeName(): Exception " + ex.Message);
			}
			return value;
		}
				
		// Load the xml document
		// Input :
		//		FileName 
		public void LoadXml(string FileName)
		{
			// An empty name leaves any previously loaded document in place.
			if (FileName == "")
				return;
			try
			{
				// The document is replaced before loading, so if Load throws m_doc holds an empty
				// document and lookups find no types rather than answering from the previous file.
				m_doc = new XmlDocument();
				m_doc.Load(FileName);
			}
			catch( Exception ex)
			{
				Trace.Print("XmlConfigReader::ReadXml(): Exception :" + ex.Message);
			}
		}
	}
}
