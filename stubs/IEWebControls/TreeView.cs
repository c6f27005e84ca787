// Stand-in for the TreeView, TreeNode and TreeNodeCollection of the old Internet Explorer Web Controls
// package (namespace Microsoft.Web.UI.WebControls). Only the members the console calls. The tree renders
// as nested <ul>/<li> lists of links; the children of expanded nodes are shown, and a +/- link posts
// back (__EVENTTARGET = the tree, __EVENTARGUMENT = "expand:<index>" or "collapse:<index>") to open or
// close a node. Any other argument (such as "syncit") is left to the page. The nodes and the selection
// are kept in view state, so a postback finds the tree as it was rendered.
namespace Microsoft.Web.UI.WebControls
{
    using System;
    using System.Collections;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class TreeView : WebControl, IPostBackEventHandler
    {
        private TreeNodeCollection m_nodes;
        private string m_selectedNodeIndex = "";

        public TreeView() : base(HtmlTextWriterTag.Div)
        {
            m_nodes = new TreeNodeCollection(this, null);
        }

        public TreeNodeCollection Nodes
        {
            get { return m_nodes; }
        }

        /// <summary>
        /// The index path of the selected node ("0.1.2"), or "" for none. Clearing Nodes clears it.
        /// </summary>
        public string SelectedNodeIndex
        {
            get { return m_selectedNodeIndex; }
            set { m_selectedNodeIndex = value == null ? "" : value; }
        }

        /// <summary>
        /// The index path is the node's position in Nodes, then in that node's Nodes, and so on,
        /// joined by dots. A path that leads nowhere gives null.
        /// </summary>
        public TreeNode GetNodeFromIndex(string index)
        {
            if (index == null || index.Length == 0)
                return null;
            TreeNodeCollection nodes = m_nodes;
            TreeNode node = null;
            foreach (string part in index.Split('.'))
            {
                int i;
                if (!int.TryParse(part, out i) || i < 0 || i >= nodes.Count)
                    return null;
                node = nodes[i];
                nodes = node.Nodes;
            }
            return node;
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == null)
                return;
            bool expand = eventArgument.StartsWith("expand:");
            if (!expand && !eventArgument.StartsWith("collapse:"))
                return;
            TreeNode node = GetNodeFromIndex(eventArgument.Substring(eventArgument.IndexOf(':') + 1));
            if (node != null)
                node.Expanded = expand;
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), m_selectedNodeIndex, SaveNodes(m_nodes) };
        }

        protected override void LoadViewState(object savedState)
        {
            object[] state = savedState as object[];
            if (state == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(state[0]);
            m_nodes.Clear();
            LoadNodes(m_nodes, (ArrayList)state[2]);
            m_selectedNodeIndex = (string)state[1];
        }

        private static ArrayList SaveNodes(TreeNodeCollection nodes)
        {
            ArrayList list = new ArrayList();
            foreach (TreeNode node in nodes)
            {
                list.Add(new object[] { node.Text, node.ImageUrl, node.SelectedImageUrl, node.NavigateUrl,
                                        node.Target, node.Expanded, SaveNodes(node.Nodes) });
            }
            return list;
        }

        private static void LoadNodes(TreeNodeCollection nodes, ArrayList list)
        {
            foreach (object[] item in list)
            {
                TreeNode node = new TreeNode();
                node.Text = (string)item[0];
                node.ImageUrl = (string)item[1];
                node.SelectedImageUrl = (string)item[2];
                node.NavigateUrl = (string)item[3];
                node.Target = (string)item[4];
                node.Expanded = (bool)item[5];
                nodes.Add(node);
                LoadNodes(node.Nodes, (ArrayList)item[6]);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderNodes(writer, m_nodes, GetNodeFromIndex(m_selectedNodeIndex));
        }

        private void RenderNodes(HtmlTextWriter writer, TreeNodeCollection nodes, TreeNode selected)
        {
            if (nodes.Count == 0)
                return;
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (TreeNode node in nodes)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);

                if (node.Nodes.Count > 0 && Page != null)
                {
                    string arg = (node.Expanded ? "collapse:" : "expand:") + node.GetNodeIndex();
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, arg));
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.Write(node.Expanded ? "-" : "+");
                    writer.RenderEndTag();
                    writer.Write(" ");
                }

                bool isSelected = node == selected;
                if (node.NavigateUrl.Length > 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, node.NavigateUrl);
                    if (node.Target.Length > 0)
                        writer.AddAttribute(HtmlTextWriterAttribute.Target, node.Target);
                }
                if (isSelected)
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "selected");
                writer.RenderBeginTag(node.NavigateUrl.Length > 0 ? HtmlTextWriterTag.A : HtmlTextWriterTag.Span);

                string image = isSelected && node.SelectedImageUrl.Length > 0 ? node.SelectedImageUrl : node.ImageUrl;
                if (image.Length > 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, image);
                    writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
                    writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                    writer.Write(" ");
                }
                // Text is written as HTML: callers encode it themselves.
                writer.Write(node.Text);
                writer.RenderEndTag();

                if (node.Expanded)
                    RenderNodes(writer, node.Nodes, selected);

                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        internal void OnNodesCleared()
        {
            m_selectedNodeIndex = "";
        }
    }

    public class TreeNode
    {
        private TreeNodeCollection m_nodes;
        internal TreeNodeCollection m_owner;
        private string m_text = "";
        private string m_imageUrl = "";
        private string m_selectedImageUrl = "";
        private string m_navigateUrl = "";
        private string m_target = "";
        private bool m_expanded;

        public TreeNode()
        {
            m_nodes = new TreeNodeCollection(null, this);
        }

        public string Text { get { return m_text; } set { m_text = value == null ? "" : value; } }
        public string ImageUrl { get { return m_imageUrl; } set { m_imageUrl = value == null ? "" : value; } }
        public string SelectedImageUrl { get { return m_selectedImageUrl; } set { m_selectedImageUrl = value == null ? "" : value; } }
        public string NavigateUrl { get { return m_navigateUrl; } set { m_navigateUrl = value == null ? "" : value; } }
        public string Target { get { return m_target; } set { m_target = value == null ? "" : value; } }
        public bool Expanded { get { return m_expanded; } set { m_expanded = value; } }

        public TreeNodeCollection Nodes
        {
            get { return m_nodes; }
        }

        /// <summary>
        /// The node this one was added under, or the TreeView for a top-level node; null when the
        /// node belongs to no collection.
        /// </summary>
        public object Parent
        {
            get
            {
                if (m_owner == null)
                    return null;
                if (m_owner.m_ownerNode != null)
                    return m_owner.m_ownerNode;
                return m_owner.m_ownerView;
            }
        }

        /// <summary>
        /// The dotted index path from the top of the tree, e.g. "0.1.2" (see TreeView.GetNodeFromIndex).
        /// </summary>
        public string GetNodeIndex()
        {
            if (m_owner == null)
                return "";
            string index = m_owner.IndexOf(this).ToString();
            if (m_owner.m_ownerNode != null && m_owner.m_ownerNode.m_owner != null)
                return m_owner.m_ownerNode.GetNodeIndex() + "." + index;
            return index;
        }
    }

    public class TreeNodeCollection : ICloneable, IEnumerable
    {
        private ArrayList m_list = new ArrayList();
        internal TreeView m_ownerView;
        internal TreeNode m_ownerNode;

        internal TreeNodeCollection(TreeView ownerView, TreeNode ownerNode)
        {
            m_ownerView = ownerView;
            m_ownerNode = ownerNode;
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        public TreeNode this[int index]
        {
            get { return (TreeNode)m_list[index]; }
        }

        public void Add(TreeNode node)
        {
            m_list.Add(node);
            node.m_owner = this;
        }

        public void Clear()
        {
            foreach (TreeNode node in m_list)
                node.m_owner = null;
            m_list.Clear();
            if (m_ownerView != null)
                m_ownerView.OnNodesCleared();
        }

        internal int IndexOf(TreeNode node)
        {
            return m_list.IndexOf(node);
        }

        /// <summary>
        /// A new collection, owned by nothing, holding the same nodes (and through them their
        /// children). The nodes stay where they are.
        /// </summary>
        public object Clone()
        {
            TreeNodeCollection copy = new TreeNodeCollection(null, null);
            copy.m_list.AddRange(m_list);
            return copy;
        }

        public IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }
}
