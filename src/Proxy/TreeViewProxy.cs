/*
 * Records and replays tree view actions for the proxy layer. Attach hooks the expand, collapse and
 * check events, whose handlers note the node and the pending action in m_CurrNode and
 * m_TreeAction. GetActionData then combines that note with the nodes under the mouse points,
 * returns a "Text=<path>" string and clears the note. A path names each level by its text, with
 * ";Index=n" to pick among same-text siblings, and joins the levels with "->". GetPlaybackPoints
 * and PlaybackAction resolve such paths back to nodes through GetTreeNode, and GetObjectData dumps
 * the whole tree as tab-indented text.
 */
using System;
using System.Windows.Forms ;
using System.Drawing ;
using System.Runtime.InteropServices ;
using dotNETSpy ;

namespace dotNETSpy.Proxy 
{
    [ComVisibleAttribute(false)]
	public class TreeViewProxy : BaseProxy 
	{
		/// <summary>
		/// Joins the levels of a tree path, as in "Root-&gt;Child"; GetTreeNode splits on it one
		/// level at a time.
		/// </summary>
		private const string TREELEVEL_SEPARATOR = "->" ;

		/// <summary>
		/// Values compared against mi.mouseAction to tell a single click, a double click and a drag
		/// apart.
		/// </summary>
		private const int MOUSE_CLICK = 0 ;
		private const int MOUSE_DOUBLECLICK = 1 ;
		private const int MOUSE_D_AND_D = 2 ;

		private const int DATATEST_TREE_TEXT = DataTestType.DATATEST_CONTENTS ;

		private const int TVSELECTNODE = ActionType.ACTION_SELECT ;
		private const int TVCHECKNODE = ActionType.ACTION_CHECK ;
		private const int TVUNCHECKNODE = ActionType.ACTION_UNCHECK ;
		private const int TVEXPANDNODE = ActionType.ACTION_EXPAND ;
		private const int TVCOLLAPSENODE = ActionType.ACTION_COLLAPSE ;

		protected TreeView			m_TreeView ;
		/// <summary>
		/// Action noted by the last expand, collapse or check event, or -1 when none is pending;
		/// GetActionData reads it and resets it.
		/// </summary>
		private int					m_TreeAction = -1 ;
		/// <summary>
		/// Set when a double click is recorded. While it is set, the expand and collapse handlers
		/// note no action, and the next GetActionData drops the noted node.
		/// </summary>
		private bool				m_bMouseDblClick = false;
		/// <summary>
		/// Node reported by the last tree event; while it is set, a plain click is not turned into
		/// a select.
		/// </summary>
		private TreeNode			m_CurrNode = null ;

		/// <summary>
		/// Kept in fields so that Detach removes the same delegate instances Attach added.
		/// </summary>
		private TreeViewCancelEventHandler	m_CollapseHandler = null ;
		private TreeViewEventHandler		m_CheckHandler = null ;
		private TreeViewCancelEventHandler	m_ExpandHandler = null;


		#region " Public Methods "
		public TreeViewProxy( ) 
		{
			m_TreeView = null ;
		}

		public override void Attach(Control c) 
		{
			base.Attach (c);
			m_TreeView = c as TreeView ;

			m_CollapseHandler = new TreeViewCancelEventHandler( OnTreeViewEvent ) ; 
			m_CheckHandler = new TreeViewEventHandler( OnTreeNodeChecked ) ;
			m_ExpandHandler = new TreeViewCancelEventHandler( OnTreeViewEvent ) ; 

			m_TreeView.BeforeCollapse += m_CollapseHandler ;
			m_TreeView.AfterCheck += m_CheckHandler ;
			m_TreeView.BeforeExpand += m_ExpandHandler ;
		}

		public override void Detach()
		{
			m_TreeView.BeforeCollapse -= m_CollapseHandler ;
			m_TreeView.AfterCheck -= m_CheckHandler ;
			m_TreeView.BeforeExpand -= m_ExpandHandler ;
		}

		/// <summary>
		/// Converts both screen points of the mouse record to client coordinates and finds the node
		/// under each. The path string names the node under the start point, plus the node under
		/// the end point for a drag. The action code comes from the noted tree event.
		/// </summary>
		public override string GetActionData(MouseInfo mi ,  ref int Action)
		{
			Point ptClient = m_TreeView.PointToClient( new Point( mi.xStart , mi.yStart ) ) ;
			TreeNode nodeStart = m_TreeView.GetNodeAt( ptClient ) ;

			Point ptEndClient = m_TreeView.PointToClient( new Point( mi.xEnd , mi.yEnd ) ) ;
			TreeNode nodeEnd = m_TreeView.GetNodeAt( ptEndClient ) ;


			// A click where no node lies records an empty string.
			string  strActionData =  nodeStart!=null ? "Text=" + GetTreePath(nodeStart) : string.Empty ; 
			if ( mi.mouseAction == MOUSE_D_AND_D)	// D'n'D
			{
				// Drag and drop records both paths as "Text=<from>;Text=<to>", or an empty string
				// when no node lies under the start or the drop point.
				strActionData = nodeStart!=null && nodeEnd!=null ? strActionData + ";Text=" + GetTreePath(nodeEnd) : string.Empty ;	
				Action = -1 ;
			}
			else
			{
				// After a double click, a node noted by events since then is dropped and the flag
				// is cleared, so this call can still become a select when no action is pending.
				if (m_bMouseDblClick)
				{
					m_CurrNode = null ;
					m_bMouseDblClick = false;
				}
				// if expand/collapse was through mouse_click, use nodeatpoint
				// else use proxy noted node
				nodeStart = m_CurrNode !=null ? m_CurrNode : nodeStart ;

				Action = m_TreeAction ;
				// Example: a plain left click on a node, with no expand, collapse or check event
				// pending, yields TVSELECTNODE.
				if ( m_CurrNode == null && nodeStart != null &&  m_TreeAction == -1 )
					Action = TVSELECTNODE;

				if (mi.mouseAction == MOUSE_DOUBLECLICK)	// double-click
					m_bMouseDblClick = true;

				// Only a plain left click with no modifier key keeps its action; a double click
				// still records its path but returns Action -1.
				if ( mi.mouseAction != MOUSE_CLICK 
					 || ProxyUtils.HasKeyState(mi.buttonFlags) 
					 || Control.MouseButtons != MouseButtons.Left			// treeview actions are valid only on left click
				   )
					Action = -1 ;
			}

			// Clears the noted event on every path, drag included, so it cannot carry over into
			// the next recording.
			m_TreeAction = -1 ;
			m_CurrNode = null ;

			return strActionData ;
		}

		/// <summary>
		/// Resolves each recorded path to the center of its node's hit rectangle on screen. The
		/// first path gives ptStart and the last gives ptEnd, so a single path sets both to the
		/// same point. Returns 1 when any path resolves, else -1 with the points left empty; a
		/// string starting with "Coords" returns -1 at once.
		/// </summary>
		public override int GetPlaybackPoints( string Actionstr , int ActionType ,out Point ptStart , out Point ptEnd )
		{
			ptStart = ptEnd = Point.Empty ;
			if ( Actionstr.StartsWith( "Coords" ) )
				return -1 ;

			string strTreePath = null ;
			// A path may hold ";Index=n" itself: only ";Text=" starts the next one.
			string[] treepaths = System.Text.RegularExpressions.Regex.Split( Actionstr , ";(?=Text=)" ) ;

			int ret = -1 ;
			for (int i = 0 , c = treepaths.Length ; i < c ; ++i )
			{
				// Strips the five-character "Text=" prefix.
				strTreePath = treepaths[i].Substring("Text".Length+1) ;
				
				// Besides finding the point, GetRectForTreePath may expand, collapse or toggle the
				// node so that the replayed click produces the recorded change.
				Rectangle rect = GetRectForTreePath( m_TreeView , strTreePath  , ActionType) ;
				if ( rect != Rectangle.Empty )
				{	
				
					Point ptCenter = ProxyUtils.GetRectCenterPoint( rect ) ;
					if ( i == 0 )
						ptStart = ptCenter ;

					if ( i == c - 1 )
						ptEnd = ptCenter ;

					// when one out of Actionstr can be found, MIT knows where to
					// put the mouse, so...
					ret = 1 ;
				}
			}
			return ret ;
		}

		/// <summary>
		/// Only DATATEST_TREE_TEXT produces text; any other value returns an empty string and
		/// leaves Format unchanged.
		/// </summary>
		public override string GetObjectData( int DataTest ,ref int Format )
		{
			int level = 1 ;
			string text = "" ;
			if ( DataTest == DATATEST_TREE_TEXT )
			{
				// Each root goes on its own line, with " (Checked)" or " (Unchecked)" appended
				// when check boxes are shown, followed by its descendants indented one tab per
				// depth. Example: root A with child B and grandchild C gives the lines A, tab B
				// and two tabs C.
				foreach (TreeNode n in m_TreeView.Nodes)
				{					

					string tempText = null ;
					if(m_TreeView.CheckBoxes)
						tempText = n.Checked? " (Checked)" : " (Unchecked)";
					tempText = ( (tempText == null) ? n.Text : (n.Text + tempText));

					text = ((text=="")? tempText : text + "\r\n" +  tempText ); 
							
					GetNodeText(n , ref text , ref level ) ;
				}
			}
			return text ;
		}
		
		/// <summary>
		/// Resolves one path, scrolls its node into view and applies the action directly on the
		/// node rather than simulating a click. Returns 1 when the action is applied, and -1 for a
		/// "Coords" string, an unresolved path or an action outside the four cases.
		/// </summary>
		public override int PlaybackAction( string Actionstr ,int Action )
		{
			if ( Actionstr.StartsWith( "Coords" ) )
				return -1 ;

			string strTreePath = Actionstr.Substring("Text".Length+1) ;
						
			TreeNode node = GetTreeNode( strTreePath ) ;
			if ( node == null )
				return -1;

			node.EnsureVisible() ;

			switch (Action)
			{
				case TVCOLLAPSENODE :
				node.Collapse() ;
				break;

				case TVEXPANDNODE :
				node.Expand();
				break;

				case TVCHECKNODE :
				node.Checked = true ;
				break;

				case TVSELECTNODE :
				node.TreeView.SelectedNode = node ;
				break;

				default :
				return -1;
			}
			return 1 ;
		}
		#endregion

		#region " Private Methods "
		/// <summary>
		/// Shared by BeforeCollapse and BeforeExpand. It always notes the node, but records an
		/// action only when the event reports Expand or Collapse outside a double click; otherwise
		/// it clears the pending action to -1.
		/// </summary>
		private void OnTreeViewEvent(object sender, TreeViewCancelEventArgs e)
		{
			m_CurrNode = e.Node ;
			if ( e.Action == TreeViewAction.Expand && !m_bMouseDblClick)	
				// if mouse double click resulted in expand, don't raise treeview event
			{
				m_TreeAction = TVEXPANDNODE ;
				return ;
			}

			if ( e.Action == TreeViewAction.Collapse && !m_bMouseDblClick) 
				// if mouse double click resulted in collapse, don't raise treeview event
			{
				m_TreeAction = TVCOLLAPSENODE ;
				return ;
			}

			m_TreeAction = -1 ;
		}

		/// <summary>
		/// Runs after the check state has changed, so Checked already holds the new state.
		/// </summary>
		private void OnTreeNodeChecked(object sender, TreeViewEventArgs e)
		{
			m_CurrNode = e.Node ;

			if ( m_CurrNode.Checked )
				m_TreeAction = TVCHECKNODE ;
			else
				m_TreeAction = TVUNCHECKNODE ;
		}

		/// <summary>
		/// Builds the path from the node up to the root. Each level is the node text, followed by
		/// ";Index=n" when n earlier siblings share that text, and each parent level is prefixed
		/// with "-&gt;". Example: a second child "x" under root "A" gives "A-&gt;x;Index=1".
		/// </summary>
		private string GetTreePath(TreeNode SelNode)
		{
			TreeNode OrigNode = SelNode ;
			string treePath = SelNode.Text ;

			int index = -1 ;
			bool bModified = false ;
			string strPartialPath = "";
			while ( (SelNode = SelNode.Parent) != null )
			{
				if ((index = GetTreeNodeIndex( SelNode.Nodes , OrigNode)) > 0 )
				{
					treePath += ";Index=" + index.ToString() ;
				}

				TreeNode gpNode = SelNode.Parent;
				strPartialPath = SelNode.Text ;
				if( gpNode != null )
				{
					index = GetTreeNodeIndex( gpNode.Nodes, SelNode );
				}
				else
				{
					index = GetTreeNodeIndex( m_TreeView.Nodes , SelNode );
				}

				if( index > 0 )
					strPartialPath += ";Index=" + index.ToString();

				treePath = strPartialPath + TREELEVEL_SEPARATOR + treePath ;

				OrigNode = SelNode ;
				bModified = true ;
			}

			// A root node has no parent, so its own index among the roots is added here.
			if (! bModified )
			{
				if ((index = GetTreeNodeIndex( m_TreeView.Nodes , OrigNode )) > 0 )
				{
					treePath += ";Index=" + index ;
				}
			}


			return treePath ;

		}

		/// <summary>
		/// Counts the nodes with the same text that come before Node in NodesColl, so the first
		/// node with a given text gets 0. Example: among children a, b, a, the second a gets 1. If
		/// Node is not in the collection, every same-text node is counted; a null Node gives -1.
		/// </summary>
		private static int GetTreeNodeIndex( TreeNodeCollection NodesColl , TreeNode Node )
		{
			if ( Node == null )
				return -1 ;

			int iIndex = 0;

			foreach (TreeNode n in NodesColl)
			{
				if ( n == Node )
				{
					break;
				}
				if ( n.Text == Node.Text )
				{
					++iIndex;
				}
			}
			return iIndex;
		}


		/// <summary>
		/// Returns the screen rectangle to click for the action, or Rectangle.Empty when the path
		/// does not resolve. For check actions it is a zero-size rectangle left of the label, past
		/// any image, where the check box sits. For expand and collapse it is a 5 by 5 box one
		/// indent further left, past the check box and images. Other actions get the node's full
		/// bounds.
		/// </summary>
		private Rectangle GetRectForTreePath( TreeView treeView , string TreePath , int Action)
		{
			TreeNode node = GetTreeNode( TreePath ) ;
			if ( node == null )
				return Rectangle.Empty ;
			node.EnsureVisible() ;

			Rectangle rect = m_TreeView.RectangleToScreen(node.Bounds) ;

			if ( Action == TVCHECKNODE || Action == TVUNCHECKNODE)
			{
				rect = new Rectangle( rect.X - 10 , rect.Y + 5, 0 , 0 ) ;

				if ( treeView.ImageList != null)
					rect.X -= treeView.ImageList.ImageSize.Width ;

				// The node is first put into the opposite state, so that the simulated click
				// leaves it in the recorded one.
				if ( Action == TVCHECKNODE && node.Checked)
				{
					node.Checked = false ;
				}
				else if ( Action == TVUNCHECKNODE && !node.Checked)
				{
					node.Checked = true ;
				}
			}
			else if ( Action == TVEXPANDNODE || Action == TVCOLLAPSENODE)
			{
				// Same idea for expand and collapse: the node is flipped so that a click on the
				// expander produces the recorded action.
				if ( Action == TVEXPANDNODE && node.IsExpanded )
					node.Collapse();
				else if ( Action == TVCOLLAPSENODE && !node.IsExpanded )
					node.Expand() ;

				rect = new Rectangle( rect.X - treeView.Indent , rect.Y + 5, 5 , 5 ) ;

				if (treeView.CheckBoxes)
					rect.X -= 5 ;

				if ( treeView.ImageList != null && treeView.CheckBoxes )
					rect.X -= treeView.ImageList.ImageSize.Width * 2 ;
				else if (treeView.ImageList != null)
					rect.X -= treeView.ImageList.ImageSize.Width ;
			}

			return rect ;
		}

		/// <summary>
		/// Resolves one level, "Text" or "Text;Index=n", among the children of Parent, or among the
		/// roots when Parent is null. A malformed index makes int.Parse throw.
		/// </summary>
		private TreeNode GetTreeNode( TreeNode Parent , string IdentifierStr )
		{
			//Name;Index
			int index = -1 ;
			string strName = "" ;
			string[] nodeinfo = IdentifierStr.Split( ';' ) ;

			strName = nodeinfo[0] ;
			if (nodeinfo.Length == 2 )
				index = int.Parse( nodeinfo[1].Substring("Index".Length+1) ) ;

			TreeNode ChildNode = null ;
			if ( Parent == null )
				ChildNode = GetChildNode( m_TreeView.Nodes , strName , index ) ; 
			else
				ChildNode = GetChildNode( Parent.Nodes , strName , index ) ;

			if ( ChildNode != null )
				ChildNode.EnsureVisible() ;
			return ChildNode ;
		}

		/// <summary>
		/// Walks the path one "-&gt;" level at a time, resolving each level under the node found
		/// for the level before, and returns null at the first level that does not resolve.
		/// Example: "A-&gt;B;Index=1" finds root A, then its second child named B.
		/// </summary>
		private TreeNode GetTreeNode( string CompleteTreePath )
		{

			int pos = -1 ;
			string strTempPath = "" ;
			string strPath = CompleteTreePath ;
			TreeNode parent = null ;
			while( (pos = strPath.IndexOf( TREELEVEL_SEPARATOR  )) != -1 )
			{
				strTempPath = strPath.Substring( 0,  pos);
				strPath = strPath.Substring( pos + TREELEVEL_SEPARATOR.Length ) ;
								
				parent = GetTreeNode( parent , strTempPath  ) ;
				if ( parent == null )
					return null ;
			}

			parent = GetTreeNode( parent , strPath  ) ;
			return parent ;
		}
		
		/// <summary>
		/// Index -1 returns the first node with the text; otherwise it returns the zero-based
		/// Index-th match, so Index 0 and -1 both pick the first. Returns null when too few nodes
		/// match.
		/// </summary>
		private static TreeNode GetChildNode( TreeNodeCollection NodesColl , string Name , int Index )
		{
			int matchedIndex = 0 ;
			foreach( TreeNode node in NodesColl )
			{
				if ( node.Text == Name)
				{
					if ( Index > -1 )
					{
						if ( matchedIndex ++ == Index )
						{
							return node ;
						}
					}
					if ( Index == -1 )
						return node ;
				}
			}
			return null ;
		}

		/// <summary>
		/// Appends each child on a new line with level tabs and recurses into children one level
		/// deeper. Level is restored after each recursion, so siblings share an indent.
		/// </summary>
		private static void GetNodeText(TreeNode n, ref string text , ref int level)
		{
			if ( n == null )
				return ;
			foreach( TreeNode t in n.Nodes )
			{     
				text += "\r\n" + AddTabs(level) + t.Text;

				if (n.TreeView.CheckBoxes)
					text += t.Checked? " (Checked)" : " (Unchecked)";
            
				if (t.Nodes.Count > 0) 
				{
					level++;
					GetNodeText(t, ref text, ref level); 
					level--;
				}
			}
		}

		/// <summary>
		/// Level 0 gives an empty string.
		/// </summary>
		private static string AddTabs(int level)
		{
			string tab = "";
            for (int i = 0; i < level; ++i)
			{
				tab += "\t";
			}
			return tab ;
		}
		#endregion
	}
}
