/*
 * Checks the text GetObjectData returns for each kind of control, and which data tests
 * EnumObjectDataTests offers. Both tests infest a form through Spy and then ask the form's proxy
 * about child controls by their handles.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace dotNETSpy.Tests
{
	public class ObjectDataTests
	{
		/// <summary>
		/// A two-row table shared by both tests; the first test adds a column and a relation to its
		/// own copy.
		/// </summary>
		static DataSet People()
		{
			DataSet data = new DataSet();
			DataTable table = data.Tables.Add("People");
			table.Columns.Add("Name");
			table.Columns.Add("Age", typeof(int));
			table.Rows.Add("Ann", 31);
			table.Rows.Add("Bob", 42);
			return data;
		}

		[Fact]
		public void DataTestsAreOfferedByTheProxiesThatRegisterThem()
		{
			ToolBar toolBar = new ToolBar { Buttons = { "Open" } };
			DataGrid grid = new DataGrid { Dock = DockStyle.Bottom };
			DataSet people = People();
			// Adds a Boss column and a self-relation from Name to Boss, so the bound grid has a
			// relation name to show under each row.
			people.Relations.Add("Reports", people.Tables[0].Columns["Name"], people.Tables[0].Columns.Add("Boss"), false);
			grid.SetDataBinding(people, "People");
			Button button = new Button();
			using (Form form = new Form { Controls = { toolBar, grid, button } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				DataTest[] tests;
				// The toolbar's proxy registers one test, named Contents.
				Assert.Equal(1, proxy.EnumObjectDataTests(toolBar.Handle, out tests));
				Assert.Equal("Contents", Assert.Single(tests).Name);
				Assert.Equal(1, proxy.EnumObjectDataTests(grid.Handle, out tests));
				Assert.Equal(5u, Assert.Single(tests).Id);
				int format;
				// Data test 5 gives each cell followed by a tab, each row ending in CRLF, and,
				// after each row, a tab-indented line naming its relation; the format comes back
				// as 4.
				Assert.Equal("Name\tAge\tBoss\t\r\nAnn\t31\t\t\r\n\tReports\r\nBob\t42\t\t\r\n\tReports\r\n", proxy.GetObjectData(grid.Handle, "", 5, out format));
				Assert.Equal(4, format);
				// A plain button has no proxy that registers tests, so the count is -1 rather than
				// 0.
				Assert.Equal(-1, proxy.EnumObjectDataTests(button.Handle, out tests));
			}
		}

		[Fact]
		public void EachProxyGivesItsControlsData()
		{
			ListBox list = new ListBox { Items = { "Apple", "Banana" } };
			CheckedListBox checkedList = new CheckedListBox { Items = { "A", "B" } };
			checkedList.SetItemChecked(0, true);
			ListView listView = new ListView { View = View.Details, CheckBoxes = true, Columns = { "Fruit", "Colour" } };
			listView.Items.Add(new ListViewItem(new[] { "Apple", "Red" }) { Checked = true });
			TreeView tree = new TreeView();
			tree.Nodes.Add("Root").Nodes.Add("Leaf").Nodes.Add("Deep");
			TabControl tabs = new TabControl { TabPages = { new TabPage { Name = "First" }, new TabPage() } };
			ToolBar toolBar = new ToolBar { Buttons = { "Open", "Save" } };
			MonthCalendar calendar = new MonthCalendar();
			calendar.SetSelectionRange(new DateTime(2024, 3, 4), new DateTime(2024, 3, 6));
			DataGrid grid = new DataGrid { DataSource = People().Tables[0] };
			PropertyGrid propertyGrid = new PropertyGrid { SelectedObject = new Label { Text = "Shown" } };
			Label label = new Label { Text = "Hello" };
			using (Form form = new Form { Controls = { list, checkedList, listView, tree, tabs, toolBar, calendar, grid, propertyGrid, label } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				// Every check below uses data test 1.
				Func<Control, string> data = control => { int format; return proxy.GetObjectData(control.Handle, "", 1, out format); };
				Assert.Equal("Apple\r\nBanana\r\n", data(list));
				// A checked list box gives a header line and then one checked flag and text per
				// item.
				Assert.Equal("Checked\tItemText\r\nTrue\tA\r\nFalse\tB\r\n", data(checkedList));
				// A ListView with check boxes puts Checked before its own column headers, and
				// every field, the last one included, ends in a tab.
				Assert.Equal("Checked\tFruit\tColour\t\r\nTrue\tApple\tRed\t\r\n", data(listView));
				// Each tree level adds one tab of indent, and the text has no final CRLF, unlike
				// the list box's.
				Assert.Equal("Root\r\n\tLeaf\r\n\t\tDeep", data(tree));
				// A named page gives its name; the unnamed second page is given as Index=1.
				Assert.Equal("First\r\nIndex=1\r\n", data(tabs));
				Assert.Equal("ToolBarButton: Open, Style: PushButton\r\nToolBarButton: Save, Style: PushButton", data(toolBar));
				Assert.Equal(new DateTime(2024, 3, 4).ToShortDateString() + "-" + new DateTime(2024, 3, 6).ToShortDateString(), data(calendar));
				// Through test 1 the grid's last row has no trailing CRLF, unlike the output of
				// test 5 above.
				Assert.Equal("Name\tAge\t\r\nAnn\t31\t\r\nBob\t42", data(grid));
				Assert.Contains("\r\nText\tShown\r\n", data(propertyGrid));
				Assert.Equal("Hello", data(label));
				int unused;
				// A label offers nothing under test 2, so the result is an empty string.
				Assert.Equal("", proxy.GetObjectData(label.Handle, "", 2, out unused));
			}
		}
	}
}
