/*
 * Reports a checked list box's items as a table for the items data test: a header record, then one
 * record per item with its checked state ("True" or "False") and its text from
 * ListBoxProxy.GetItemText; any other test gives an empty string.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace dotNETSpy.Proxy
{
	[ComVisible(false)]
	public class CheckedListBoxProxy : ListBoxProxy
	{
		public override string GetObjectData(int DataTest, ref int Format)
		{
			if (DataTest != ProxyUtils.ObjDataTestItems)
				return "";

			Format = ProxyUtils.FormatTable;
			CheckedListBox chklb = m_Ctrl as CheckedListBox;
			if (chklb == null)
				return "";
			
			string ObjDataText = "Checked" + ProxyUtils.FieldSeperator + "ItemText" + ProxyUtils.RecordSeperator;
			CheckedListBox.ObjectCollection Items = chklb.Items;
			int index = 0;
			foreach (object item in Items)
			{
				// index advances with the enumeration, so each state read matches the item being
				// written.
				ObjDataText += chklb.GetItemChecked(index++).ToString() + ProxyUtils.FieldSeperator;
				ObjDataText += ListBoxProxy.GetItemText(item, chklb.DisplayMember) + ProxyUtils.RecordSeperator;
			}

			return ObjDataText;
		}
	}
}
