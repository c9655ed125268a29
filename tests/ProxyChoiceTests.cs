/*
 * Checks which proxy object a control ends up with. The proxy is read back through the control's
 * own window property by Spy.ProxyOf, after a call by the control's handle has made the window
 * proxy choose one. A map file in the directory named by the home environment variable can
 * override that choice.
 */
using System;
using System.IO;
using System.Windows.Forms;
using dotNETSpy.Proxy;
using Xunit;

namespace dotNETSpy.Tests
{
	public class ProxyChoiceTests
	{
		[Fact]
		public void ProxiesComeFromTheMapElseByRobotTypeAndNoneForPlainControls()
		{
			PropertyGrid grid = new PropertyGrid { SelectedObject = new Button() };
			HScrollBar bar = new HScrollBar();
			Button button = new Button { Text = "OK" };
			using (Form form = new Form())
			{
				form.Controls.AddRange(new Control[] { grid, bar, button });
				IRbtWindowProxy proxy = Spy.Infest(form);
				// The grid's inner view is a private type, found by its full name.
				Control view = Spy.Find(grid, "System.Windows.Forms.PropertyGridInternal.PropertyGridView");
				// The return value is ignored; the call is made only so that a proxy is chosen for
				// the view.
				proxy.GetParentHandle(view.Handle);
				Assert.IsType<PropertyGridProxy>(Spy.ProxyOf(view));
				proxy.GetParentHandle(bar.Handle);
				Assert.IsType<ScrollBarProxy>(Spy.ProxyOf(bar));
				int format;
				// A plain button gets no proxy, so its object data is empty and no proxy is hung
				// on it.
				Assert.Equal("", proxy.GetObjectData(button.Handle, "", 1, out format));
				Assert.Null(Spy.ProxyOf(button));
			}
		}

		[Fact]
		public void AMapOfTheTestsOwnGivesTheBaseProxysSelectionAndItems()
		{
			string home = Path.Combine(Path.GetTempPath(), "dotNETSpy-map");
			Directory.CreateDirectory(home);
			// The map lists ComboBox under a short assembly name and ListBox under the full name
			// of the test assembly's proxy assembly, both mapped to BaseProxy.
			File.WriteAllText(Path.Combine(home, "Robot.NET-Proxies.xml"), "<types><type NAME='System.Windows.Forms.ComboBox'>"
				+ "<assembly CODEBASE='dotNETSpy' TYPE='dotNETSpy.Proxy.BaseProxy' /></type><type NAME='System.Windows.Forms.ListBox'><assembly CODEBASE='"
				+ typeof(BaseProxy).Assembly.FullName + "' TYPE='dotNETSpy.Proxy.BaseProxy' /></type></types>");
			// The current value is kept so that the finally block can restore it for the tests
			// that follow.
			string shipped = Environment.GetEnvironmentVariable("BRANETRA_RTHOME");
			ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
			combo.Items.AddRange(new object[] { "a", "b" });
			ListBox list = new ListBox();
			using (Form form = new Form { Controls = { combo, list } })
			{
				Environment.SetEnvironmentVariable("BRANETRA_RTHOME", home);
				try
				{
					IRbtWindowProxy proxy = Spy.Infest(form);
					combo.SelectedIndex = 1;
					int action;
					// BaseProxy records the selected item as its text and index, with a select
					// action.
					Assert.Equal("Text=b;Index=1", proxy.GetActionData(new MouseInfo(), combo.Handle, out action));
					Assert.Equal(ActionType.ACTION_SELECT, action);
					int format;
					// Test 1 gives all items joined by CRLF with no final CRLF; test 2 gives only
					// the selected text.
					Assert.Equal("a\r\nb", proxy.GetObjectData(combo.Handle, "", 1, out format));
					Assert.Equal("b", proxy.GetObjectData(combo.Handle, "", 2, out format));
					proxy.GetParentHandle(list.Handle);
					// A ListBox otherwise gets ListBoxProxy, as WindowProxyTests shows, so
					// BaseProxy here comes from the map.
					Assert.IsType<BaseProxy>(Spy.ProxyOf(list));
				}
				finally
				{
					Environment.SetEnvironmentVariable("BRANETRA_RTHOME", shipped);
				}
			}
		}
	}
}
