/*
 * Records actions with GetActionData, which turns a mouse action and a window handle into an
 * action string and an action code, and plays them back. GetControlPlaybackPoints turns a recorded
 * string into screen points, and PlaybackAction changes the control directly. Spy.Record and
 * Spy.Playback wrap the first two calls. Some tests call GetParentHandle first only for its side
 * effect: a control's proxy is chosen by a call with its handle, and calls by point alone find
 * none before that.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using dotNETSpy.Proxy;
using Xunit;

namespace dotNETSpy.Tests
{
	public class RecordPlaybackTests
	{
		[Fact]
		public void ATreeDragAndDropIsRecordedByPathAndPlayedBackOnTheSameNodes()
		{
			TreeView tree = new TreeView { Height = 200 };
			TreeNode root = tree.Nodes.Add("Root");
			root.Nodes.Add("Leaf");
			TreeNode second = root.Nodes.Add("Leaf");
			TreeNode other = root.Nodes.Add("Other");
			root.Expand();
			using (Form form = new Form { Controls = { tree } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				proxy.GetParentHandle(tree.Handle);
				int action;
				// The drag runs from the second of two nodes named Leaf to Other, so the path is
				// joined with "->" and Index=1 picks the second Leaf.
				string recorded = proxy.GetActionData(Spy.Mouse(2, Spy.Center(tree, second.Bounds), Spy.Center(tree, other.Bounds)), tree.Handle, out action);
				Assert.Equal("Text=Root->Leaf;Index=1;Text=Root->Other", recorded);

				int xStart, yStart, xEnd, yEnd;
				// Playback gives the start point on the second Leaf and the end point on Other,
				// not on the first Leaf.
				Assert.Equal(1, proxy.GetControlPlaybackPoints(tree.Handle, recorded, action, out xStart, out yStart, out xEnd, out yEnd));
				Assert.Same(second, tree.GetNodeAt(tree.PointToClient(new Point(xStart, yStart))));
				Assert.Same(other, tree.GetNodeAt(tree.PointToClient(new Point(xEnd, yEnd))));
				// The point lies near the bottom of a 200-pixel tree holding four nodes, below
				// every node, so nothing is recorded.
				Assert.Equal("", Spy.Record(proxy, tree, tree.PointToScreen(new Point(5, tree.ClientSize.Height - 5)), out action));
			}
		}

		[Fact]
		public void TheRecognitionStringAtAPointComesFromTheControlsProxy()
		{
			ListBox list = new ListBox { Items = { "Apple", "Banana" } };
			using (Form form = new Form { Controls = { list } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				Point banana = Spy.Center(list, list.GetItemRectangle(1));
				// Empty before GetParentHandle has chosen the list's proxy; after that the same
				// point gives the item's index and text.
				Assert.Equal("", proxy.GetRecogStrFromPoint(banana.X, banana.Y));
				proxy.GetParentHandle(list.Handle);
				Assert.Equal("Index=1;Text=Banana", proxy.GetRecogStrFromPoint(banana.X, banana.Y));
			}
		}

		[Fact]
		public void ListBoxClicksAreRecordedWithOrWithoutAHandleAndPlayedBack()
		{
			ListBox list = new ListBox { Items = { "Apple", "Banana" } };
			using (Form form = new Form { Controls = { list } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				Point banana = Spy.Center(list, list.GetItemRectangle(1));
				int action;
				string recorded = Spy.Record(proxy, list, banana, out action);
				Assert.Equal("Index=1;Text=Banana", recorded);
				Assert.Equal(ActionType.ACTION_SELECT, action);
				// With a zero handle the proxy finds the control from the point itself and records
				// the same string.
				Assert.Equal(recorded, proxy.GetActionData(Spy.Mouse(0, banana, banana), IntPtr.Zero, out action));
				MouseInfo shifted = Spy.Mouse(0, banana, banana);
				shifted.buttonFlags = MouseConstants.MK_SHIFT;
				proxy.GetActionData(shifted, list.Handle, out action);
				// A click with Shift held records no action code, only -1.
				Assert.Equal(-1, action);
				// Text alone, with no Index, is enough to play back on the second item.
				Assert.Equal(1, list.IndexFromPoint(Spy.Playback(proxy, list, "Text=Banana", ActionType.ACTION_SELECT)));
			}
		}

		[Fact]
		public void ListViewClicksAndCheckBoxesAreRecordedAndPlayedBack()
		{
			ListView listView = new ListView { View = View.List, CheckBoxes = true };
			ListViewItem apple = listView.Items.Add("Apple");
			ListViewItem banana = listView.Items.Add("Banana");
			using (Form form = new Form { Controls = { listView } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				proxy.GetParentHandle(listView.Handle);
				Point pt = Spy.Center(listView, listView.GetItemRect(1, ItemBoundsPortion.Label));
				int action;
				string recorded = Spy.Record(proxy, listView, pt, out action);
				Assert.Equal("Index=1;Text=Banana", recorded);
				Assert.Equal(ActionType.ACTION_SELECT, action);
				Point played = Spy.Playback(proxy, listView, recorded, action);
				Assert.Same(banana, listView.GetItemAt(played.X, played.Y));
				// The index and the text disagree here, and playback lands on Apple, so the text
				// decides.
				played = Spy.Playback(proxy, listView, "Index=1;Text=Apple", action);
				Assert.Same(apple, listView.GetItemAt(played.X, played.Y));

				banana.Checked = true;
				// With the item already checked, the same click records a check action instead of
				// a select.
				Assert.Equal(recorded, Spy.Record(proxy, listView, pt, out action));
				Assert.Equal(ActionType.ACTION_CHECK, action);
				Spy.Playback(proxy, listView, recorded, action);
				// Asking for the playback points of a check action also toggles the check, so the
				// item comes back unchecked.
				Assert.False(banana.Checked);
			}
		}

		[Fact]
		public void TabSelectionsAreRecordedAndPlayedBack()
		{
			TabControl tabs = new TabControl { TabPages = { "First", "Second" } };
			using (Form form = new Form { Controls = { tabs } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				tabs.SelectedIndex = 1;
				int action;
				string recorded = Spy.Record(proxy, tabs, Spy.Center(tabs, tabs.GetTabRect(1)), out action);
				Assert.Equal("Index=1;Text=Second", recorded);
				Assert.Equal(ActionType.ACTION_SELECT, action);
				Assert.True(tabs.GetTabRect(1).Contains(Spy.Playback(proxy, tabs, recorded, action)));
				Assert.True(tabs.GetTabRect(1).Contains(Spy.Playback(proxy, tabs, "Text=Second", action)));
			}
		}

		[Fact]
		public void ToolBarButtonsAreRecordedByTextTooltipOrBlankIndex()
		{
			// The four buttons are one with text, one with only a tooltip, and two with neither.
			ToolBarButton[] buttons = { new ToolBarButton("Open"), new ToolBarButton { ToolTipText = "Save" }, new ToolBarButton(), new ToolBarButton() };
			ToolBar toolBar = new ToolBar();
			toolBar.Buttons.AddRange(buttons);
			using (Form form = new Form { Controls = { toolBar } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				// The text is used first, then the tooltip; blank buttons are counted only among
				// themselves, so the third and fourth buttons become Index=0 and Index=1.
				string[] expected = { "Text=Open", "ToolTipText=Save", "Index=0", "Index=1" };
				for (int i = 0; i < buttons.Length; i++)
				{
					int action;
					string recorded = Spy.Record(proxy, toolBar, Spy.Center(toolBar, buttons[i].Rectangle), out action);
					Assert.Equal(expected[i], recorded);
					Assert.True(buttons[i].Rectangle.Contains(Spy.Playback(proxy, toolBar, recorded, action)));
				}
			}
		}

		static DataGrid Grid()
		{
			DataTable table = new DataTable("People");
			table.Columns.Add("Name");
			table.Columns.Add("Town");
			table.Rows.Add("Ann", "Ayr");
			table.Rows.Add("Bob", "Bath");
			// The size leaves both rows and both columns visible, so every cell can be clicked.
			return new DataGrid { DataSource = table, Size = new Size(280, 200) };
		}

		[Fact]
		public void DataGridCellAndRowClicksAreRecordedAndPlayedBack()
		{
			DataGrid grid = Grid();
			using (Form form = new Form { Controls = { grid } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				grid.CurrentCell = new DataGridCell(1, 1);
				int action;
				string recorded = Spy.Record(proxy, grid, Spy.Center(grid, grid.GetCellBounds(1, 1)), out action);
				// Cell (1, 1) is recorded one-based as Row=2;Col=2, and playback lands back on row
				// 1, column 1.
				Assert.Equal("Row=2;Col=2", recorded);
				DataGrid.HitTestInfo hit = grid.HitTest(Spy.Playback(proxy, grid, recorded, action));
				Assert.Equal(1, hit.Row);
				Assert.Equal(1, hit.Column);

				grid.Select(0);
				Rectangle cell = grid.GetCellBounds(0, 0);
				// The click is moved left by RowHeaderWidth from cell (0, 0), into the row header.
				recorded = Spy.Record(proxy, grid, Spy.Center(grid, new Rectangle(cell.X - grid.RowHeaderWidth, cell.Y, grid.RowHeaderWidth, cell.Height)), out action);
				// A row-header click records only the row, one-based, and plays back onto the
				// header of row 0.
				Assert.Equal("Row=1", recorded);
				Assert.Equal(ActionType.ACTION_SELECT, action);
				hit = grid.HitTest(Spy.Playback(proxy, grid, recorded, action));
				Assert.Equal(DataGrid.HitTestType.RowHeader, hit.Type);
				Assert.Equal(0, hit.Row);
			}
		}

		[Fact]
		public void TrackBarMovesAreRecordedAndPlaybackSetsTheValue()
		{
			TrackBar trackBar = new TrackBar { Maximum = 10 };
			using (Form form = new Form { Controls = { trackBar } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				proxy.GetParentHandle(trackBar.Handle);
				trackBar.Value = 5;
				int action;
				// The point plays no part: the recorded string comes from the bar's Value of 5.
				Assert.Equal("Position=5", Spy.Record(proxy, trackBar, Point.Empty, out action));
				Assert.Equal(ScrollConstants.SCROLLACTION_PAGERIGHT, action);
				int xStart, yStart, xEnd, yEnd;
				proxy.GetControlPlaybackPoints(trackBar.Handle, "Position=3", action, out xStart, out yStart, out xEnd, out yEnd);
				// Getting the playback points for Position=3 sets the bar's Value itself.
				Assert.Equal(3, trackBar.Value);
			}
		}

		[Fact]
		public void MonthCalendarDatesAreRecordedAndPlayedBackOnlyWhereItsHitTestAgrees()
		{
			MonthCalendar calendar = new MonthCalendar();
			using (Form form = new Form { Controls = { calendar } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				Point day = Point.Empty;
				// Scans down the middle column every 3 pixels from half height until the
				// calendar's own hit test reports a date; if none is found, day stays Point.Empty.
				for (int y = calendar.Height / 2; y < calendar.Height && day == Point.Empty; y += 3)
					if (calendar.HitTest(calendar.Width / 2, y).HitArea == MonthCalendar.HitArea.Date)
						day = new Point(calendar.Width / 2, y);
				DateTime date = calendar.HitTest(day).Time;
				// Selecting the date first makes the recorded selection match the date under the
				// point.
				calendar.SetDate(date);
				int action;
				string recorded = Spy.Record(proxy, calendar, calendar.PointToScreen(day), out action);
				Assert.Equal("StartDate=" + date.ToShortDateString(), recorded);

				int xStart, yStart, xEnd, yEnd;
				// Either playback succeeds and the point hits the same date, or it gives -1 and
				// xStart is -1.
				if (proxy.GetControlPlaybackPoints(calendar.Handle, recorded, action, out xStart, out yStart, out xEnd, out yEnd) == 1)
					Assert.Equal(date, calendar.HitTest(calendar.PointToClient(new Point(xStart, yStart))).Time);
				else
					Assert.Equal(-1, xStart);
				// A range whose end differs from its start gets no playback point.
				Assert.Equal(-1, proxy.GetControlPlaybackPoints(calendar.Handle, recorded + ";EndDate=" + date.AddDays(1).ToShortDateString(), action, out xStart, out yStart, out xEnd, out yEnd));
			}
		}

		[Fact]
		public void PlaybackActionsChangeTheControls()
		{
			VScrollBar bar = new VScrollBar { Maximum = 100, LargeChange = 10, Value = 50 };
			TreeView tree = new TreeView { CheckBoxes = true };
			TreeNode root = tree.Nodes.Add("Root");
			root.Nodes.Add("Leaf");
			TreeNode second = root.Nodes.Add("Leaf");
			MonthCalendar calendar = new MonthCalendar();
			DataGrid grid = Grid();
			using (Form form = new Form { Controls = { bar, tree, calendar, grid } })
			{
				IRbtWindowProxy proxy = Spy.Infest(form);
				// Bar range 0 to 100 with LargeChange 10: scrolling to 30, then a page up, gives
				// 20.
				Assert.Equal(1, proxy.PlaybackAction(bar.Handle, "Position=30", ScrollConstants.SCROLLACTION_VERTSCROLLTO));
				Assert.Equal(30, bar.Value);
				proxy.PlaybackAction(bar.Handle, "", ScrollConstants.SCROLLACTION_PAGEUP);
				Assert.Equal(20, bar.Value);
				proxy.PlaybackAction(bar.Handle, "", ScrollConstants.SCROLLACTION_BOTTOM);
				// Bottom goes to Maximum, 100, and a line down from 0 goes to 1.
				Assert.Equal(100, bar.Value);
				proxy.PlaybackAction(bar.Handle, "", ScrollConstants.SCROLLACTION_TOP);
				Assert.Equal(0, bar.Value);
				proxy.PlaybackAction(bar.Handle, "", ScrollConstants.SCROLLACTION_LINEDOWN);
				Assert.Equal(1, bar.Value);
				proxy.PlaybackAction(bar.Handle, "", ScrollConstants.SCROLLACTION_LINEUP);
				Assert.Equal(0, bar.Value);
				proxy.PlaybackAction(bar.Handle, "Position=500", ScrollConstants.SCROLLACTION_VERTSCROLLTO);
				// Position 500 lies outside the range, so the value stays at 0.
				Assert.Equal(0, bar.Value);
				// A select action means nothing to a scroll bar, so -1.
				Assert.Equal(-1, proxy.PlaybackAction(bar.Handle, "Position=5", ActionType.ACTION_SELECT));

				Assert.Equal(1, proxy.PlaybackAction(tree.Handle, "Text=Root", ActionType.ACTION_EXPAND));
				Assert.True(root.IsExpanded);
				proxy.PlaybackAction(tree.Handle, "Text=Root", ActionType.ACTION_COLLAPSE);
				Assert.False(root.IsExpanded);
				proxy.PlaybackAction(tree.Handle, "Text=Root->Leaf;Index=1", ActionType.ACTION_CHECK);
				Assert.True(second.Checked);
				proxy.PlaybackAction(tree.Handle, "Text=Root->Leaf;Index=1", ActionType.ACTION_SELECT);
				Assert.Same(second, tree.SelectedNode);
				// Click is not a playback action for a tree, and a path that names no node also
				// gives -1.
				Assert.Equal(-1, proxy.PlaybackAction(tree.Handle, "Text=Root", ActionType.ACTION_CLICK));
				Assert.Equal(-1, proxy.PlaybackAction(tree.Handle, "Text=Nowhere", ActionType.ACTION_SELECT));

				DateTime start = new DateTime(2024, 5, 6), end = new DateTime(2024, 5, 9);
				// Action 0 with a start and end date sets the calendar's selection; a string with
				// no dates gives -1.
				Assert.Equal(1, proxy.PlaybackAction(calendar.Handle, "StartDate=" + start.ToShortDateString() + ";EndDate=" + end.ToShortDateString(), 0));
				Assert.Equal(start, calendar.SelectionStart);
				Assert.Equal(end, calendar.SelectionEnd);
				Assert.Equal(-1, proxy.PlaybackAction(calendar.Handle, "Nothing", 0));

				// Row numbers are one-based: Row=2 selects row index 1, and Row=1;Col=2 sets the
				// current cell to (0, 1).
				Assert.Equal(1, proxy.PlaybackAction(grid.Handle, "Row=2", ActionType.ACTION_SELECT));
				Assert.True(grid.IsSelected(1));
				Assert.Equal(1, proxy.PlaybackAction(grid.Handle, "Row=1;Col=2", ActionType.ACTION_CLICK));
				Assert.Equal(new DataGridCell(0, 1), grid.CurrentCell);
				// An empty string names no row, so -1.
				Assert.Equal(-1, proxy.PlaybackAction(grid.Handle, "", ActionType.ACTION_SELECT));
			}
		}
	}
}
