/*
 * Node of a replication tree view holding its text, icon, MudBlazor Color, id and child nodes.
 */
using System.Collections.Generic;
using MudBlazor;

namespace BraroLio.Portal.Controls.ViewModels.Replication
{
    public class ReplicationTreeItemData
    {
        public ReplicationTreeItemData(string text, string icon, int id)
        {
            Text = text;
            Icon = icon;
            Id = id;
            // A new node starts expanded and expandable with an empty child set, so HasChild is
            // false until children are added.
            IsExpanded = true;
            CanExpand = true;
            TreeItems = new HashSet<ReplicationTreeItemData>();
        }

        public string Text { get; set; }
        public string Icon { get; set; }
        public Color Color { get; set; }
        public int Id { get; set; }
        public bool IsExpanded { get; set; }
        public bool HasChild => TreeItems.Count > 0;
        public bool CanExpand { get; set; }
        /// <summary>
        /// The class does not override Equals, so the set ignores the same node added twice but
        /// keeps two separate nodes that share an Id.
        /// </summary>
        public HashSet<ReplicationTreeItemData> TreeItems { get; set; }
    }
}
