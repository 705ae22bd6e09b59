using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.UI.AlsalioTreeView
{
    [Authorize()]
    public partial class AlsalioTreeView<T>
    {
        /// <summary>
        /// Checkbox selection logic.
        /// It changes the selection of the item that is clicked. Also, it changes the selection of all children items.
        /// It knows how to change selection of parent item depending on children states.
        /// </summary>
        protected void CheckedChanged(TreeItemData<T> item)
        {
            //Changing item state first.
            item.IsChecked = !item.IsChecked;
            // The new state is pushed down to the whole subtree, so a parent's checkbox always
            // overrides whatever its descendants held before.
            if (item.HasChild)
            {
                //Run for all children
                foreach (var treeItem in item.TreeItems)
                {
                    // Each direct child is set here because SetChildrenCheckedState only changes
                    // the children of the item it is given, not the item itself.
                    treeItem.IsChecked = item.IsChecked;
                    SetChildrenCheckedState(treeItem, item.IsChecked);
                }
            }
            //Set the state of parent items depending on children states.
            SetParentChecked(item);
        }

        /// <summary>
        /// Sets parent item state depending on children state.
        /// </summary>
        private void SetParentChecked(TreeItemData<T> item)
        {
            //Updates the parents based on children
            if (item.Parent != null)
            {
                // if at least one child is selected, then parent should be selected, otherwise unselected.
                item.Parent.IsChecked = item.Parent.TreeItems.Any(i => i.IsChecked);
                // Walks up to the root. An ancestor becomes checked if any one of its children is
                // checked, so checking a single leaf checks every ancestor, and unchecking the
                // last checked child unchecks its parent.
                SetParentChecked(item.Parent);
            }
        }
        /// <summary>
        /// Gets a list of all checked items
        /// </summary>
        public List<TreeItemData<T>> GetCheckedItems()
        {
            // Returns checked items in pre-order: each parent comes before its children. Parents
            // that are checked only because one child is checked are included too.
            var checkedItems = new List<TreeItemData<T>>();
            foreach (var item in TreeItems)
            {
                GetCheckedItemsRecursive(item, checkedItems);
            }
            return checkedItems;
        }

        /// <summary>
        /// Recursively traverses the tree and collects checked items
        /// </summary>
        private void GetCheckedItemsRecursive(TreeItemData<T> item, List<TreeItemData<T>> checkedItems)
        {
            if (item.IsChecked)
            {
                checkedItems.Add(item);
            }

            foreach (var child in item.TreeItems)
            {
                GetCheckedItemsRecursive(child, checkedItems);
            }
        }
        /// <summary>
        /// Only roots and their descendants are changed here. Roots have no Parent, so no upward
        /// update is needed.
        /// </summary>
        public void SetSelectStateForAllItems(bool isChecked)
        {
            foreach (var item in TreeItems)
            {
                //Changing item state first.
                item.IsChecked = isChecked;
                if (item.HasChild)
                {
                    SetChildrenCheckedState(item, isChecked);
                }
            }
        }
        private void SetChildrenCheckedState(TreeItemData<T> treeItem, bool isChecked)
        {
            foreach (var item in treeItem.TreeItems)
            {
                //Changing item state first.
                item.IsChecked = isChecked;
                if (item.HasChild)
                {
                    SetChildrenCheckedState(item, isChecked);
                }
            }
        }

        /// <summary>
        /// Matching uses string.Contains, which is case-sensitive and ordinal. A null, empty or
        /// whitespace search text makes every item visible. A null Title throws.
        /// </summary>
        public void Search(string searchText)
        {
            foreach (var item in TreeItems)
            {
                // Visibility is worked out for each item on its own. A hidden parent with a
                // visible descendant is still rendered through HasVisibleChild. Search never
                // changes IsChecked, so hidden items still take part in cascading.
                item.Visible = string.IsNullOrWhiteSpace(searchText) || item.Title.Contains(searchText);
                SearchRecusive(searchText, item);
            }
        }
        private void SearchRecusive(string searchText, TreeItemData<T> treeItem)
        {
            foreach (var item in treeItem.TreeItems)
            {
                item.Visible = string.IsNullOrWhiteSpace(searchText) || item.Title.Contains(searchText);
                SearchRecusive(searchText, item);
            }
        }
    }
}
