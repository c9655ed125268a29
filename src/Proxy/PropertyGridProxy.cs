using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace dotNETSpy.Proxy
{
	#region PropertyGridProxy
	using dotNETSpy;
	/// <summary>
	/// PropertyGridProxy: Reports the properties shown in a PropertyGrid.
	/// </summary>
	[ComVisible(false)]
	public class PropertyGridProxy : BaseProxy
	{	
		/// <summary>
		/// GetObjectData: Overrides BaseProxy::GetObjectData
		/// DataTest = 1 - Get the properties of the PropertyGrid's selected object as text.
		/// </summary>
		/// <param name="DataTest"></param>
		/// <param name="Format"></param>
		/// <returns></returns>
		public override string GetObjectData(int DataTest, ref int Format)
		{
            if (DataTest == ProxyUtils.ObjDataTestItems)
			{	
                PropertyGrid pgrid = null;
				if (m_Ctrl is PropertyGrid)
					pgrid = m_Ctrl as PropertyGrid;
                else if (m_Ctrl.GetType().ToString() == "System.Windows.Forms.PropertyGridInternal.PropertyGridView")
                    pgrid = m_Ctrl.Parent as PropertyGrid;

				if (pgrid == null)
					return string.Empty;

				try
				{	
                    object[] objs = pgrid.SelectedObjects;

                    // Get the properties of the first selected object
					PropertyDescriptorCollection coll = pgrid.SelectedTab.GetProperties(objs[0]);

					//Format is tab-delimited
					Format = ProxyUtils.FormatText;
					return GetGridPropertiesData(coll, objs[0]);
				}
				catch(Exception)
				{
				}
			}
			return string.Empty;
		}

		private string GetGridPropertiesData(PropertyDescriptorCollection pdesc, object comp)
		{
			string info = string.Empty;
            object propval = null;

			info += "Property Name" + '\t' + "Property Value" + "\r\n";
			foreach (PropertyDescriptor pd in pdesc)
			{
				try
				{
					// A property whose getter throws still gets its name and an empty value on its
					// own line.
					info += pd.Name + '\t';			
					propval = pd.GetValue(comp);
					info += (propval == null) ? string.Empty : propval.ToString();
				}
				catch(Exception)
				{
				}
				info += "\r\n";
			}
			return info;	
		}
	}

	#endregion
}
