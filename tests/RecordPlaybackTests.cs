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
				string recorded = proxy.GetActionData(Spy.Mouse(2, Spy.Center(tree, second.Bounds), Spy.Center(tree, other.Bounds)), tree.Handle, out action);
				Assert.Equal("Text=Root->Leaf;Index=1;Text=Root->Other", recorded);

				int xStart, yStart, xEnd, yEnd;
				Assert.Equal(1, proxy.GetControlPlaybackPoints(tree.Handle, recorded, action, out xStart, out yStart, out xEnd, out yEnd));
				Assert.Same(second, tree.GetNodeAt(tree.PointToClient(new Point(xStart, yStart))));
				Assert.Same(other, tree.GetNodeAt(tree.PointToClient(new Point(xEnd, yEnd))));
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
				Assert.Equal("", proxy.GetRecogStrFromPoint(banana.X, banana.Y));
				proxy.GetParentHandle(list.Handle);
				Assert.Equal("Index=1;Text=Banana", proxy.GetRecogStrFromPoint(banana.X, banana.Y));
			}
		}
	}
}
