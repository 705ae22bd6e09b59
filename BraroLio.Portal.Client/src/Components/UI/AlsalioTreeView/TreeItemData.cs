/*
 * Node of a checkable tree: each item carries a title, icon, value, and check and visibility
 * flags, links to its parent, and holds its children in a set. AddChild keeps both links in step,
 * so code can walk down through TreeItems and up through Parent.
 */
namespace BraroLio.Portal.Client.Components.UI.AlsalioTreeView
{
    /// <summary>
    /// Represents item for tree view component.
    /// </summary>
    public class TreeItemData<T>
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsChecked { get; set; }
        public HashSet<TreeItemData<T>> TreeItems { get; set; } = new HashSet<TreeItemData<T>>();
        public TreeItemData<T> Parent { get; set; }
        public bool HasChild => TreeItems.Count > 0;
        public bool Visible { get; set; } = true;

        public T Value { get; set; }

        public TreeItemData(string title, string icon, T value = default)
        {
            Title = title;
            Icon = icon;
            Value = value;
        }

        public void AddChild(TreeItemData<T> item)
        {
            item.Parent = this;
            TreeItems.Add(item);
        }

        public bool HasPartialChildSelection()
        {
            int checkedItems = TreeItems.Count(x => x.IsChecked);
            // For example, three children with one checked gives true, while none or all three
            // checked gives false.
            return HasChild && checkedItems > 0 && checkedItems < TreeItems.Count;
        }

        public bool HasVisibleChild() => HasChild && TreeItems.Where(x => x.Visible || x.HasVisibleChild()).Count() > 0;
    }
}
