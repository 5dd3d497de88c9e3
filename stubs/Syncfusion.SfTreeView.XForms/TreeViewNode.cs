// Stand-in for Syncfusion.TreeView.Engine (in Syncfusion.SfTreeView.XForms): a node of the tree
// view, holding one item (Content), its parent and its child nodes.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Syncfusion.TreeView.Engine
{
    public class TreeViewNode : INotifyPropertyChanged
    {
        private bool mIsExpanded;
        private bool mShowExpanderAnimation;

        public TreeViewNode()
        {
            ChildNodes = new ObservableCollection<TreeViewNode>();
            ChildNodes.CollectionChanged += (s, e) =>
            {
                foreach (var node in ChildNodes.Where(x => x.ParentNode != this))
                {
                    node.ParentNode = this;
                    node.Level = Level + 1;
                }
                OnPropertyChanged(nameof(ChildNodes));
            };
        }

        public object Content { get; set; }

        public TreeViewNode ParentNode { get; internal set; }

        public ObservableCollection<TreeViewNode> ChildNodes { get; }

        public int Level { get; internal set; }

        public bool IsExpanded
        {
            get => mIsExpanded;
            set
            {
                if (mIsExpanded == value) return;
                mIsExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public bool ShowExpanderAnimation
        {
            get => mShowExpanderAnimation;
            set
            {
                if (mShowExpanderAnimation == value) return;
                mShowExpanderAnimation = value;
                OnPropertyChanged(nameof(ShowExpanderAnimation));
            }
        }

        /// <summary>The node and, when expanded, the visible nodes below it.</summary>
        public int VisibleNodesCount => 1 + (IsExpanded ? ChildNodes.Sum(x => x.VisibleNodesCount) : 0);

        /// <summary>Adds a child node for each item.</summary>
        public void PopulateChildNodes(IEnumerable childItems)
        {
            foreach (var item in childItems)
                ChildNodes.Add(new TreeViewNode { Content = item });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Raises a property change for the node, so its row is drawn again.</summary>
        public void RaisedOnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
