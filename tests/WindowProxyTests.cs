/*
 * Checks the window proxy's calls by point, handle and index: recognising a control and finding it
 * again, walking between parents and children, reading and setting properties, and passing the
 * mouse position on to a control's proxy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using dotNETSpy.Proxy;
using Xunit;

namespace dotNETSpy.Tests
{
	public class WindowProxyTests
	{
		/// <summary>
		/// Used wherever a handle must name no control.
		/// </summary>
		static readonly IntPtr NoControl = new IntPtr(0x7ffff1);

		[Fact]
		public void TheDeepestControlAtAPointIsRecognisedAndFoundAgain()
		{
			Button first = new Button { Bounds = new Rectangle(0, 0, 60, 30) };
			Button second = new Button { Bounds = new Rectangle(0, 40, 60, 30) };
			Panel panel = new Panel { Name = "Panel", Bounds = new Rectangle(10, 10, 100, 100), Controls = { first, second } };
			using (Form form = new Form { Controls = { panel } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				Point pt = Spy.Center(second, second.ClientRectangle);
				// The point lies on the second button inside the panel, and the deepest control
				// there is returned, not the panel.
				Assert.Equal(second.Handle, proxy.GetControlHandleFromPoint(pt.X, pt.Y));
				int result;
				RecogInfo info = Spy.Recog(block => proxy.GetControlInfoFromPoint(pt.X, pt.Y, block), out result);
				Assert.Equal(1, result);
				Assert.Equal(second.Handle.ToInt32(), info.hWnd);
				// The button is unnamed, so Name is empty; Index is 1 for the second of the
				// panel's two buttons.
				Assert.Equal("", info.Name);
				Assert.Equal(1, info.Index);
				Assert.Equal("System.Windows.Forms.Button", info.RealType);
				Assert.Equal("System.Windows.Forms.Button", info.RobotType);
				Assert.Equal(second.Handle, proxy.GetControlHandle(form.Handle, info));
				// With Index -1 the control is found by name and type alone; an unknown name gives
				// IntPtr.Zero.
				Assert.Equal(panel.Handle, proxy.GetControlHandle(form.Handle, new RecogInfo(0, "Panel", -1, "System.Windows.Forms.Panel", "", "")));
				Assert.Equal(IntPtr.Zero, proxy.GetControlHandle(form.Handle, new RecogInfo(0, "Nothing", -1, "System.Windows.Forms.Panel", "", "")));
			}
		}

		[Fact]
		public void InfoByHandleGivesTheControlOrMinusOne()
		{
			ListBox list = new ListBox { Name = "List" };
			Control plain = new Control();
			using (Form form = new Form { Controls = { list, plain } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				int result;
				RecogInfo info = Spy.Recog(block => proxy.GetControlInfoFromHandle(list.Handle, block), out result);
				Assert.Equal(1, result);
				Assert.Equal("List", info.Name);
				// The list was added first to its form, and its Index is 0.
				Assert.Equal(0, info.Index);
				Assert.Equal("System.Windows.Forms.ListBox", info.RobotType);
				info = Spy.Recog(block => proxy.GetControlInfoFromHandle(plain.Handle, block), out result);
				// A plain Control still gets info, with its own type as the robot type.
				Assert.Equal("System.Windows.Forms.Control", info.RobotType);
				Spy.Recog(block => proxy.GetControlInfoFromHandle(NoControl, block), out result);
				Assert.Equal(-1, result);
			}
		}

		[Fact]
		public void ChildrenByIndexAndParentsWithAndWithoutAProxy()
		{
			Button button = new Button();
			ListBox list = new ListBox();
			Panel panel = new Panel { Controls = { button, list } };
			using (Form form = new Form { Controls = { panel } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				// Children are counted from 0, and an index past the end gives IntPtr.Zero.
				Assert.Equal(list.Handle, proxy.GetChildHandleByIndex(panel.Handle, 1));
				Assert.Equal(IntPtr.Zero, proxy.GetChildHandleByIndex(panel.Handle, 5));
				Assert.Equal(panel.Handle, proxy.GetParentHandle(button.Handle));
				// The parent is found whether or not the child has a proxy, and the call also
				// hangs a ListBoxProxy on the list.
				Assert.Equal(panel.Handle, proxy.GetParentHandle(list.Handle));
				Assert.IsType<ListBoxProxy>(Spy.ProxyOf(list));
				Assert.Equal(IntPtr.Zero, proxy.GetParentHandle(NoControl));
			}
		}

		[Fact]
		public void PropertiesAreReadAsTextAndSetByNameOrNumber()
		{
			Button button = new Button { Name = "Go", Text = "Go!", BackColor = Color.FromArgb(1, 2, 3) };
			using (Form form = new Form { Controls = { button } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				string value, type;
				Assert.Equal(1, proxy.GetPropertyInfoByName(button.Handle, "Text", out value, out type));
				Assert.Equal("Go!", value);
				Assert.Equal("System.String", type);
				Assert.Equal(1, proxy.GetPropertyInfoByName(button.Handle, "BackColor", out value, out type));
				// A colour is given as its red, green and blue values separated by tabs.
				Assert.Equal("1\t2\t3", value);
				Assert.Equal("System.Drawing.Color", type);
				// An unknown property name gives 60103 rather than -1.
				Assert.Equal(60103, proxy.GetPropertyInfoByName(button.Handle, "NoSuchProperty", out value, out type));
				// The index follows the order of Type.GetProperties on Button.
				int nameIndex = Array.FindIndex(typeof(Button).GetProperties(), p => p.Name == "Name");
				Assert.Equal(1, proxy.GetPropertyInfoByIndex(button.Handle, nameIndex, out value, out type));
				Assert.Equal("Go", value);
				Assert.Equal(-1, proxy.GetPropertyInfoByIndex(button.Handle, -1, out value, out type));
				Assert.Contains("\r\nName\r\n", proxy.GetAllProperties(button.Handle));
				// Each name of the enum's values is followed by a tab, the last one included.
				Assert.Equal("Flat\tPopup\tStandard\tSystem\t", proxy.GetPropertyLegalValues(button.Handle, "FlatStyle"));

				Assert.Equal(1, proxy.SetProperty(button.Handle, "FlatStyle", "Popup"));
				Assert.Equal(FlatStyle.Popup, button.FlatStyle);
				// An enum property takes a member's name or its number; 0 gives Flat.
				Assert.Equal(1, proxy.SetProperty(button.Handle, "FlatStyle", "0"));
				Assert.Equal(FlatStyle.Flat, button.FlatStyle);
				// A flags enum takes a comma-separated list of names.
				Assert.Equal(1, proxy.SetProperty(button.Handle, "Anchor", "Bottom, Right"));
				Assert.Equal(AnchorStyles.Bottom | AnchorStyles.Right, button.Anchor);
				proxy.GetPropertyInfoByName(button.Handle, "TabStop", out value, out type);
				// The text that is read back can be written again as it stands.
				Assert.Equal(1, proxy.SetProperty(button.Handle, "TabStop", value));
				Assert.True(button.TabStop);
				Assert.Equal(60103, proxy.SetProperty(button.Handle, "NoSuchProperty", "1"));
				// A read-only property gives 60101, and a handle with no control gives 60006.
				Assert.Equal(60101, proxy.SetProperty(button.Handle, "Handle", "1"));
				Assert.Equal(60006, proxy.SetProperty(NoControl, "Text", "x"));
			}
		}

		[Fact]
		public void TheMousePositionReachesTheControlsProxy()
		{
			ListBox list = new ListBox();
			using (Form form = new Form { Controls = { list } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				proxy.SetMousePosition(12, 34);
				proxy.GetParentHandle(list.Handle);
				// The mouse position is set before the list has a proxy, and the proxy chosen
				// afterwards still receives it.
				Assert.Equal(new Point(12, 34), ((BaseProxy)Spy.ProxyOf(list)).MousePosition);
			}
		}
	}
}
