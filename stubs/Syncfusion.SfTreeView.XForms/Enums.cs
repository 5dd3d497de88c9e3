// Stand-in for Syncfusion.SfTreeView.XForms: the modes the tree view's XAML sets.
namespace Syncfusion.SfTreeView.XForms
{
    /// <summary>Whether a tap on the whole node or only on its expander expands it.</summary>
    public enum ExpandActionTarget
    {
        Expander,
        Node
    }

    /// <summary>Which changes of the items the tree follows: their collections, their properties, or none.</summary>
    public enum NotificationSubscriptionMode
    {
        None,
        CollectionChange,
        PropertyChange
    }

    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect
    }
}
