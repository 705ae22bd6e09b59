/*
 * Renders a fixed-width, transparent MudPaper holding a MudTreeView built from FileTreeData. Each
 * top-level entry becomes a tree item, and folders also render their direct children, so the tree
 * shows at most two levels. Clicking a child item passes its FileItem to the OnClickFile callback.
 * The tree's selected value and each folder's expanded state are written back into this
 * component's state between renders.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class AlsalioFileTree : ComponentBase
    {
        /// <summary>
        /// SVG path markup used as the icon of a folder whose Expanded flag is true, in place of
        /// what GetIcon returns.
        /// </summary>
        private const string OpenFolderIcon = @"<path d=""M19,20H4C2.89,20 2,19.1 2,18V6C2,4.89 2.89,4 4,4H10L12,6H19A2,2 0 0,1 21,8H21L4,8V18L6.14,10H23.21L20.93,18.5C20.7,19.37 19.92,20 19,20Z""/>";

        [Parameter]
        public List<FileItem> FileTreeData { get; set; } = [];
        [Parameter]
        public EventCallback<FileItem> OnClickFile { get; set; }
        /// <summary>
        /// Holds the tree's current selection, matched by item Name, so the selection survives
        /// re-renders.
        /// </summary>
        private string SelectedFile { get; set; } = string.Empty;
        public class FileItem
        {
            public string Name { get; set; } = string.Empty;
            public bool IsFolder { get; set; }
            /// <summary>
            /// Not initialised and may be null; the render code checks for null before reading it.
            /// </summary>
            public List<FileItem> Children { get; set; }
            /// <summary>
            /// Read on each render and set by the tree's ExpandedChanged callback, so it changes
            /// the caller's own FileItem objects.
            /// </summary>
            public bool Expanded { get; set; }
        }
        /// <summary>
        /// Sequence numbers mark code positions, not loop passes, so repeated items share numbers
        /// and the diff can match them across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Width", "300px");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Style", "background-color:transparent");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudTreeView<string>>(5);
                paperBuilder.AddComponentParameter(6, "Hover", true);
                paperBuilder.AddComponentParameter(7, "SelectedValue", SelectedFile);
                // Completes the two-way binding; a callback created with this as receiver also
                // re-renders the component afterwards.
                paperBuilder.AddComponentParameter(8, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedFile = value));
                paperBuilder.AddComponentParameter(9, "ChildContent", (RenderFragment)(treeBuilder =>
                {
                    // Only top-level items get an icon and Value here; an empty list renders an
                    // empty tree.
                    foreach (var item in FileTreeData)
                    {
                        if (item.IsFolder)
                        {
                            treeBuilder.OpenComponent<MudTreeViewItem<string>>(10);
                            treeBuilder.AddComponentParameter(11, "Value", item.Name);
                            // Picks the icon when rendering, so toggling Expanded swaps the icon
                            // on the next render.
                            treeBuilder.AddComponentParameter(12, "Icon", item.Expanded ? OpenFolderIcon : GetIcon(item));
                            treeBuilder.AddComponentParameter(13, "Expanded", item.Expanded);
                            // Each loop pass captures its own item, so each folder updates only
                            // its own Expanded flag.
                            treeBuilder.AddComponentParameter(14, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => item.Expanded = value));
                            treeBuilder.AddComponentParameter(15, "ChildContent", (RenderFragment)(folderBuilder =>
                            {
                                // A folder whose Children is null or empty still renders, just
                                // without child items.
                                if (item.Children != null && item.Children.Count > 0)
                                {
                                    foreach (var c in item.Children)
                                    {
                                        folderBuilder.OpenComponent<MudTreeViewItem<string>>(16);
                                        // Only these child items get OnClick; top-level files and
                                        // deeper descendants do not raise OnClickFile.
                                        folderBuilder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick(c)));
                                        folderBuilder.AddComponentParameter(18, "Value", c.Name);
                                        folderBuilder.AddComponentParameter(19, "Icon", GetIcon(c));
                                        folderBuilder.CloseComponent();
                                    }
                                }
                            }));
                            treeBuilder.CloseComponent();
                        }
                        else
                        {
                            // Non-folder top-level items carry no click or expand handlers.
                            treeBuilder.OpenComponent<MudTreeViewItem<string>>(20);
                            treeBuilder.AddComponentParameter(21, "Value", item.Name);
                            treeBuilder.AddComponentParameter(22, "Icon", GetIcon(item));
                            treeBuilder.CloseComponent();
                        }
                    }
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        /// <summary>
        /// Returns SVG path markup for the item based only on IsFolder.
        /// </summary>
        string GetIcon(FileItem item)
        {
            if (!item.IsFolder)
                return @"<path d=""M12.96 9.12h5.28l-5.28-5.28v5.28zM6.24 2.4h7.68l5.76 5.76v11.52c0 1.060-0.86 1.92-1.92 1.92v0h-11.52c-1.066 0-1.92-0.864-1.92-1.92v-15.36c0-1.066 0.854-1.92 1.92-1.92zM6.24 19.68h11.52v-7.68l-3.84 3.84-1.92-1.92-5.76 5.76zM8.16 9.12c-1.060 0-1.92 0.86-1.92 1.92v0c0 1.060 0.86 1.92 1.92 1.92v0c1.060 0 1.92-0.86 1.92-1.92v0c0-1.060-0.86-1.92-1.92-1.92v0z""/>";
            else
                return @"<path d=""M10,4H4C2.89,4 2,4.89 2,6V18A2,2 0 0,0 4,20H20A2,2 0 0,0 22,18V8C22,6.89 21.1,6 20,6H12L10,4Z""/>"; ;
        }
        /// <summary>
        /// Does nothing if the parent bound no handler; otherwise awaits the parent's handler.
        /// </summary>
        private async Task OnClick(FileItem item)
        {
            if (OnClickFile.HasDelegate)
            {
                await OnClickFile.InvokeAsync(item);
            }
        }
    }
}
