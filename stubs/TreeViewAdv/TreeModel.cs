// Stand-in for the TreeViewAdv control (Aga.Controls): the node model, written from this program's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
    public class TreePath
    {
        public static readonly TreePath Empty = new TreePath(new object[0]);

        public TreePath(object[] path) { FullPath = path; }

        public TreePath(TreePath parent, object node)
        {
            FullPath = new object[parent.FullPath.Length + 1];
            parent.FullPath.CopyTo(FullPath, 0);
            FullPath[FullPath.Length - 1] = node;
        }

        public object[] FullPath { get; private set; }
        public object LastNode { get { return FullPath.Length == 0 ? null : FullPath[FullPath.Length - 1]; } }
    }

    public class TreePathEventArgs : EventArgs
    {
        public TreePathEventArgs(TreePath path) { Path = path; }
        public TreePath Path { get; private set; }
    }

    public class TreeModelEventArgs : TreePathEventArgs
    {
        public TreeModelEventArgs(TreePath parent, int[] indices, object[] children) : base(parent)
        {
            Indices = indices;
            Children = children;
        }

        public int[] Indices { get; private set; }
        public object[] Children { get; private set; }
    }

    public interface ITreeModel
    {
        IEnumerable GetChildren(TreePath treePath);
        event EventHandler<TreeModelEventArgs> NodesChanged;
        event EventHandler<TreeModelEventArgs> NodesInserted;
        event EventHandler<TreeModelEventArgs> NodesRemoved;
        event EventHandler<TreePathEventArgs> StructureChanged;
    }

    public class Node
    {
        private string _text;
        private Node _parent;
        internal TreeModel Model; // set on a model's root only

        public Node() { Nodes = new NodeCollection(this); }
        public Node(string text) : this() { _text = text; }

        public Collection<Node> Nodes { get; private set; }
        public object Tag { get; set; }
        public Node Parent
        {
            get { return _parent; }
            set
            {
                if (value == _parent) return;
                if (_parent != null) _parent.Nodes.Remove(this);
                if (value != null) value.Nodes.Add(this);
            }
        }
        public virtual string Text
        {
            get { return _text; }
            set
            {
                if (_text == value) return;
                _text = value;
                NotifyModel();
            }
        }

        public virtual bool IsLeaf { get { return false; } }
        public int Index { get { return _parent == null ? -1 : _parent.Nodes.IndexOf(this); } }
        public Node NextNode
        {
            get
            {
                int i = Index;
                return i >= 0 && i + 1 < _parent.Nodes.Count ? _parent.Nodes[i + 1] : null;
            }
        }

        private TreeModel FindModel()
        {
            Node n = this;
            while (n._parent != null) n = n._parent;
            return n.Model;
        }

        protected void NotifyModel()
        {
            TreeModel model = FindModel();
            if (model != null && _parent != null) model.Notify('c', _parent, Index, this);
        }

        public override string ToString() { return Text; }

        // Adding or removing a child tells the model, one event per child; a removal is told after the child is detached.
        private class NodeCollection : Collection<Node>
        {
            private readonly Node _owner;
            public NodeCollection(Node owner) { _owner = owner; }

            protected override void InsertItem(int index, Node item)
            {
                if (item._parent != null) item._parent.Nodes.Remove(item);
                item._parent = _owner;
                base.InsertItem(index, item);
                TreeModel model = _owner.FindModel();
                if (model != null) model.Notify('i', _owner, index, item);
            }

            protected override void RemoveItem(int index)
            {
                Node item = this[index];
                item._parent = null;
                base.RemoveItem(index);
                TreeModel model = _owner.FindModel();
                if (model != null) model.Notify('r', _owner, index, item);
            }

            protected override void ClearItems()
            {
                while (Count > 0) RemoveAt(Count - 1);
            }
        }
    }

    public class TreeModel : ITreeModel
    {
        public TreeModel()
        {
            Root = new Node();
            Root.Model = this;
        }

        public Node Root { get; private set; }
        public Collection<Node> Nodes { get { return Root.Nodes; } }

        public event EventHandler<TreeModelEventArgs> NodesChanged;
        public event EventHandler<TreeModelEventArgs> NodesInserted;
        public event EventHandler<TreeModelEventArgs> NodesRemoved;
        public event EventHandler<TreePathEventArgs> StructureChanged { add { } remove { } }

        public IEnumerable GetChildren(TreePath treePath)
        {
            Node node = treePath.LastNode as Node ?? Root;
            return node.Nodes;
        }

        internal void Notify(char kind, Node parent, int index, Node child)
        {
            EventHandler<TreeModelEventArgs> handler = kind == 'c' ? NodesChanged : kind == 'i' ? NodesInserted : NodesRemoved;
            if (handler == null) return;
            List<object> path = new List<object>();
            for (Node n = parent; n != Root && n != null; n = n.Parent) path.Insert(0, n);
            handler(this, new TreeModelEventArgs(new TreePath(path.ToArray()), new int[] { index }, new object[] { child }));
        }
    }

    // Shows the children of a TreeModel ordered by Comparer; setting Comparer re-orders the whole tree.
    public class SortedTreeModel : ITreeModel
    {
        private readonly TreeModel _innerModel;
        private IComparer _comparer;

        public SortedTreeModel(TreeModel innerModel)
        {
            _innerModel = innerModel;
            _innerModel.NodesChanged += (s, e) => { if (NodesChanged != null) NodesChanged(this, e); };
            _innerModel.NodesInserted += (s, e) => { if (NodesInserted != null) NodesInserted(this, e); };
            _innerModel.NodesRemoved += (s, e) => { if (NodesRemoved != null) NodesRemoved(this, e); };
        }

        public IComparer Comparer
        {
            get { return _comparer; }
            set
            {
                _comparer = value;
                if (StructureChanged != null) StructureChanged(this, new TreePathEventArgs(TreePath.Empty));
            }
        }

        public event EventHandler<TreeModelEventArgs> NodesChanged;
        public event EventHandler<TreeModelEventArgs> NodesInserted;
        public event EventHandler<TreeModelEventArgs> NodesRemoved;
        public event EventHandler<TreePathEventArgs> StructureChanged;

        public IEnumerable GetChildren(TreePath treePath)
        {
            ArrayList list = new ArrayList();
            foreach (object node in _innerModel.GetChildren(treePath)) list.Add(node);
            if (_comparer != null) list.Sort(_comparer);
            return list;
        }
    }
}
