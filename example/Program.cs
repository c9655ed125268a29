// The start: plays the record/playback tool's part against a small form of its own that stands in
// for the application under test.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using dotNETSpy;

static class Program
{
	[STAThread]
	static void Main()
	{
		Form form = new Form { Name = "ExampleForm", Text = "Application under test", ClientSize = new Size(300, 200) };
		ListBox list = new ListBox { Name = "Fruits", Bounds = new Rectangle(10, 10, 120, 100) };
		list.Items.AddRange(new object[] { "Apple", "Banana", "Cherry" });
		TreeView tree = new TreeView { Name = "Tree", Bounds = new Rectangle(140, 10, 150, 100) };
		tree.Nodes.Add("Fruit").Nodes.AddRange(new[] { new TreeNode("Apple"), new TreeNode("Banana") });
		tree.Nodes.Add("Vegetables").Nodes.Add("Carrot");
		form.Controls.AddRange(new Control[] { list, tree, new Button { Name = "Ok", Text = "OK", Bounds = new Rectangle(10, 150, 80, 30) } });
		form.Shown += delegate { Drive(form, list, tree); form.Close(); };
		Application.Run(form);
	}

	static void Drive(Form form, ListBox list, TreeView tree)
	{
		IAppInfestor infestor = new DNAppInfestor();
		Console.WriteLine("InfestExistingWindows: " + infestor.InfestExistingWindows());
		Console.WriteLine("InfestProcess: " + infestor.InfestProcess());
		IRbtWindowProxy proxy = (IRbtWindowProxy)Marshal.GetObjectForIUnknown(WIN32.GetProp(form.Handle, "RBTSPYWINPROXY"));
		Console.WriteLine("Form name: " + proxy.GetContextFormName());

		// Record: what is at the centre of the second item, and the action of a click there.
		Rectangle item = list.RectangleToScreen(list.GetItemRectangle(1));
		Point pt = new Point(item.X + item.Width / 2, item.Y + item.Height / 2);
		int size = Marshal.SizeOf(typeof(RecogInfo));
		IntPtr block = Marshal.AllocCoTaskMem(size);
		Marshal.Copy(new byte[size], 0, block, size);
		proxy.GetControlInfoFromPoint(pt.X, pt.Y, block);
		RecogInfo info = new RecogInfo(Marshal.ReadInt32(block), Field(block, "Name"),
			Marshal.ReadInt32(block, (int)Marshal.OffsetOf(typeof(RecogInfo), "Index")),
			Field(block, "RobotType"), Field(block, "RealType"), "");
		Marshal.FreeCoTaskMem(block);
		Console.WriteLine("Control at point: {0}, {1} ({2}), index {3}", info.Name, info.RobotType, info.RealType, info.Index);
		MouseInfo click = new MouseInfo { xStart = pt.X, yStart = pt.Y, xEnd = pt.X, yEnd = pt.Y };
		int action;
		string actionData = proxy.GetActionData(click, (IntPtr)info.hWnd, out action);
		Console.WriteLine("Action: {0} ({1})", actionData, action);

		// Play back: find the control again and where to click.
		IntPtr found = proxy.GetControlHandle(form.Handle, info);
		Console.WriteLine("Found again: " + (found == list.Handle));
		int xStart, yStart, xEnd, yEnd;
		proxy.GetControlPlaybackPoints(found, actionData, action, out xStart, out yStart, out xEnd, out yEnd);
		Console.WriteLine("Playback point: {0}, {1}", xStart, yStart);

		int format;
		Console.WriteLine("Tree data:\n" + proxy.GetObjectData(tree.Handle, "", 1, out format));
		Console.WriteLine("DisInfest: " + infestor.DisInfest());
	}

	// Mono cannot marshal the BSTR fields back with PtrToStructure: read them one by one.
	static string Field(IntPtr block, string name)
	{
		return Marshal.PtrToStringBSTR(Marshal.ReadIntPtr(block, (int)Marshal.OffsetOf(typeof(RecogInfo), name)));
	}
}
