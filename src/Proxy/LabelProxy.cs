/*
 * Returns a label's Text for the items data test, and an empty string for any other test.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace dotNETSpy.Proxy
{
	[ComVisible(false)]
	public class LabelProxy : BaseProxy
	{
		public override string GetObjectData(int DataTest, ref int Format)
		{
			if (DataTest != ProxyUtils.ObjDataTestItems)
				return string.Empty;

			return m_Ctrl.Text;
		}
	}
}
