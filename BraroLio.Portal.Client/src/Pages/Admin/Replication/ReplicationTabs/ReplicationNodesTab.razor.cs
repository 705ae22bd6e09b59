/*
 * Code-behind for an authorized admin tab that shows replication job nodes as a tree, with a
 * detail panel and toolbar actions for the selected node. OnParametersSetAsync calls RefreshTree,
 * which fetches the upper levels from the portal API and builds the hierarchy with GetTree.
 * ProcessNode then sets the expand flags, and LoadServerData fetches and attaches two further
 * levels under a given node. Selecting a node, a child or the parent ends in RefreshData, which
 * loads the node's detail into _selectedData. That detail drives the Can* checks and the enable,
 * suspend, run, delete and field-update calls. Every handler reports failures through
 * _toolBarError instead of throwing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using MudBlazor;

using BraroLio.Common.Extensions;
using BraroLio.Portal.Controls.ViewModels.Replication;

using static MudBlazor.CategoryTypes;

using Console = System.Console;

using extensions = BraroLio.Portal.Controls.Extensions;

namespace BraroLio.Portal.Client.Pages.Admin.Replication.ReplicationTabs
{

    [Authorize]
    public partial class ReplicationNodesTab

    {
        /// <summary>
        /// The tree node currently highlighted, and the detail record last fetched for a node id;
        /// they can drift apart when a fetch fails or the tree is reloaded.
        /// </summary>
        ReplicationTreeItemData? _selectedItem;
        Model.Interface.ReplicationJobDataDto? _selectedData;

        bool _childPopoverOpen;
        Model.Interface.ReplicationJobDataDto.ChildNode? _selectedChildNode;

        bool _childActPopoverOpen;
        Model.Interface.ReplicationJobDataDto.ChildActivity? _selectedChildActNode;

        private string _toolBarError = string.Empty;
        string _searchString = string.Empty;

        /// <summary>
        /// Set while the matching API call is awaited, so the Can* checks return false and a second
        /// click cannot start another call; each is cleared again on success and in the catch.
        /// </summary>
        private bool _enableNodeButtonInProgress = false;
        private bool _suspendNodeButtonInProgress = false;
        private bool _deleteNodeButtonInProgress = false;
        private bool _runJobButtonInProgress = false;

        /// <summary>
        /// The root-level nodes of the loaded tree; FindNode searches it recursively, and
        /// RefreshTree replaces it wholesale.
        /// </summary>
        private HashSet<ReplicationTreeItemData> TreeItems { get; set; } = new HashSet<ReplicationTreeItemData>();

        /// <summary>
        /// MudTreeView takes its nodes wrapped in its own item type; the tab's nodes stay the values.
        /// </summary>
        private static IReadOnlyCollection<TreeItemData<ReplicationTreeItemData>> ToMudItems(IEnumerable<ReplicationTreeItemData> items) =>
            items.Select(i => new TreeItemData<ReplicationTreeItemData> { Value = i }).ToList();

        string TextValue { get; set; } = "Text Value";

        DialogOptions _dialogOptions = new DialogOptions() { FullWidth = true };

        [Inject]
        private Controls.General.AlsalioPortalService PortalService { get; set; } = default!;

        private string SelectedItemText => _selectedItem?.Text ?? "No item selected";

        /// <summary>
        /// Opens the child-node popover for the clicked child and remembers it, so
        /// ChildNodeSelectedInPopup knows which node to navigate to.
        /// </summary>
        private async Task ChildDivClicked(Model.Interface.ReplicationJobDataDto.ChildNode n)
        {

            System.Console.WriteLine($"{n.ReplicationJobNodeId} {n.Name}");
            _childPopoverOpen = true;
            _selectedChildNode = n;
            await InvokeAsync(StateHasChanged);
        }
        private async Task ChildActivityDivClicked(Model.Interface.ReplicationJobDataDto.ChildActivity n)
        {

            System.Console.WriteLine($"{n.ReplicationNodeTypeName} {n.Name}");
            _childActPopoverOpen = true;
            _selectedChildActNode = n;
            await InvokeAsync(StateHasChanged);
        }

        private async Task ChildNodeSelectedInPopup(MouseEventArgs mouseEventArgs)
        {

            // The child is only found if its node is already in the loaded tree; with no child
            // chosen the id falls back to -1, and when nothing matches nothing happens.
            ReplicationTreeItemData? found = FindNode(TreeItems, _selectedChildNode?.ReplicationJobNodeId ?? -1);
            if (found != null)
            {
                _selectedItem = found;
                // Re-renders before the fetch so the new tree selection shows while the detail is
                // still loading.
                StateHasChanged();
                await RefreshData(found.Id);
            }
        }

        private async Task ParentSelected(MouseEventArgs mouseEventArgs)
        {
            System.Console.WriteLine($"Parent Selected  {_selectedData?.ParentReplicationJobNodeId}");

            // Same lookup as for a child, but using the parent id from the current detail record;
            // a parent that is not in the loaded tree is ignored.
            ReplicationTreeItemData? found = FindNode(TreeItems, _selectedData?.ParentReplicationJobNodeId ?? -1);
            if (found != null)
            {
                _selectedItem = found;
                StateHasChanged();
                await RefreshData(found.Id);
            }
        }

        /// <summary>
        /// Reloads the detail for the node already shown, keeping the same id; does nothing when no
        /// detail has been loaded yet.
        /// </summary>
        private async Task RefreshDataDetail()
        {
            try
            {
                _toolBarError = string.Empty;

                if (_selectedData != null)
                {
                    await RefreshData(_selectedData.ReplicationJobNodeId);
                }
            }
            catch (Exception ex)
            {
                _toolBarError = ex.Message;
            }

        }
        /// <summary>
        /// Depth-first search that returns the first node with the given id, checking each node
        /// before descending into its TreeItems; returns null when no node at any depth matches.
        /// </summary>
        private ReplicationTreeItemData? FindNode(HashSet<ReplicationTreeItemData> TreeItems, int id)
        {
            foreach (ReplicationTreeItemData item in TreeItems)
            {
                if (item.Id == id)
                {
                    return item;
                }
                else
                {
                    if (item.TreeItems.Any())
                    {
                        ReplicationTreeItemData? foundInSub = FindNode(item.TreeItems, id);
                        if (foundInSub != null)
                        {
                            return foundInSub;
                        }

                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A null item clears the tree selection but leaves _selectedData and the detail panel as
        /// they were.
        /// </summary>
        private async Task NodeSelected(ReplicationTreeItemData? item)
        {
            if (item == null)
            {
                _selectedItem = null;
                return;
            }
            if (_selectedItem?.Id == item.Id)
            {
                return; // re-click treat as NOP;
            }
            else
            {
                // update to newly selected
                _selectedItem = item;
            }
            await RefreshData(item.Id);
        }

        /// <summary>
        /// On success both popovers are closed, because they refer to children of the previous
        /// record; on failure _selectedData keeps its old value, the popovers stay as they were,
        /// and only the error text is set.
        /// </summary>
        private async Task RefreshData(int id)
        {
            try
            {
                _toolBarError = string.Empty;

                _selectedData = await PortalService.Api.Core.ReplicationJobNode[id].DataAsync();
                _childPopoverOpen = false;
                _childActPopoverOpen = false;
            }
            catch (Exception ex)
            {
                _toolBarError = ex.Message;
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            await RefreshTree();
        }

        private async Task RefreshTree()
        {
            // Requests the tree starting at id 0 with 3, the same depth bound later given to
            // ProcessNode as maxDepth.
            List<Model.Interface.ReplicationNodeTreeItem>? first = await PortalService.Api.Core.ReplicationJobNode.GetNodeTree(0, 3);

            HashSet<ReplicationTreeItemData> mains = extensions.ReplicationExtensions.GetTree(first, 0);

            // set up autoload 

            foreach (ReplicationTreeItemData item in mains)
            {
                // Level 1 with autoExpand 2 opens the top two levels that have children. Leaves at
                // levels 1 and 2 are fixed as non-expandable, and leaves at level 3 are marked
                // expandable because their children were not fetched.
                ProcessNode(item, 1, 3, 2);
            }

            // The whole tree is replaced, so expansion state and colours set on the old nodes are
            // lost.
            TreeItems = mains;

        }

        /// <summary>
        /// Sets CanExpand and IsExpanded for a node and recurses into its children, one level
        /// deeper each step. Example with maxDepth 3 and autoExpand 2: a level 2 node with children
        /// is expanded; a level 3 node with children is collapsed but expandable; a level 2 leaf
        /// cannot expand; a level 3 leaf can, because the server may hold more beneath it.
        /// </summary>
        private void ProcessNode(ReplicationTreeItemData node, int level, int maxDepth, int autoExpand)
        {
            // check if it has children?
            if (node.TreeItems.Any())
            {
                node.CanExpand = true;
                if (level <= autoExpand)
                {
                    node.IsExpanded = true; // for pre loaded go deeper..
                }
                else
                {
                    node.IsExpanded = false;
                }

                foreach (ReplicationTreeItemData item in node.TreeItems)
                {
                    ProcessNode(item, level + 1, maxDepth, autoExpand);
                }
            }
            else
            {
                // node has no sub items.. but could it?
                if (level < maxDepth)
                {
                    node.IsExpanded = false;
                    node.CanExpand = false;
                }
                else
                {
                    // we know we will load children...
                    node.IsExpanded = false;
                    node.CanExpand = true;
                }
            }


        }
        /// <summary>
        /// Fetches the subtree under parentNode, replaces its TreeItems with the result and returns
        /// that same set. Rows at LevelNum 0 are dropped, leaving the parent's children and
        /// grandchildren.
        /// </summary>
        async Task<HashSet<ReplicationTreeItemData>> LoadServerData(ReplicationTreeItemData parentNode)
        {
            List<Model.Interface.ReplicationNodeTreeItem>? lst = await PortalService.Api.Core.ReplicationJobNode.GetNodeTree(parentNode.Id, 2);

            // first entry will be the parent we are loading...so remove it!
            lst = lst.Where(x => x.LevelNum >= 1).ToList();

            if (!lst.Any())
            {
                // An empty result marks the parent as a leaf and gives it an empty set instead of
                // leaving the old children.
                parentNode.CanExpand = false;
                parentNode.TreeItems = new HashSet<ReplicationTreeItemData>();
                return parentNode.TreeItems;
            }
            else
            {
                parentNode.CanExpand = true;
                parentNode.IsExpanded = true;
                parentNode.TreeItems = extensions.ReplicationExtensions.GetTree(lst, parentNode.Id);

                // autoExpand 1 keeps the parent open but leaves its children collapsed. Children
                // that are leaves (level 2) become non-expandable, while grandchildren that are
                // leaves (level 3) stay expandable so they can be loaded in turn.
                ProcessNode(parentNode, 1, 3, 1);

                return parentNode.TreeItems;

            }

        }


        /// <summary>
        /// Enabling is offered for Suspended, Disabled, ChildError, Running, Closed and Waiting;
        /// any other status, such as New or Error, returns false.
        /// </summary>
        private bool CanEnableNode()
        {
            if (_selectedData == null)
            {
                return false;
            }
            if (_enableNodeButtonInProgress)
            {
                return false;
            }

            if (
                (_selectedData.ReplicationJobStatusId == BraroLio.Portal.Model.Enums.ReplicationJobStatuses.Suspended) ||
                (_selectedData.ReplicationJobStatusId == BraroLio.Portal.Model.Enums.ReplicationJobStatuses.Disabled) ||
                (_selectedData.ReplicationJobStatusId == BraroLio.Portal.Model.Enums.ReplicationJobStatuses.ChildError) ||
                (_selectedData.ReplicationJobStatusId == BraroLio.Portal.Model.Enums.ReplicationJobStatuses.Running) ||
                (_selectedData.ReplicationJobStatusId == BraroLio.Portal.Model.Enums.ReplicationJobStatuses.Closed) ||

                (_selectedData.ReplicationJobStatusId == BraroLio.Portal.Model.Enums.ReplicationJobStatuses.Waiting)
                )
            {
                return true;
            }

            return false;
        }


        private async Task EnableNode()
        {
            try
            {
                _toolBarError = string.Empty;

                // CanEnableNode is checked again here so a call cannot go through when the button
                // state is stale.
                if (_selectedData != null && CanEnableNode())
                {
                    _enableNodeButtonInProgress = true;
                    await PortalService.Api.Core.ReplicationJobNode[_selectedData.ReplicationJobNodeId].EnableNode();
                    _enableNodeButtonInProgress = false;

                    await RefreshData(_selectedData.ReplicationJobNodeId);

                    // The tree selection may have moved to another node while the calls were
                    // awaited, so the colour is only rewritten when its id still matches the
                    // refreshed detail.
                    if (_selectedItem != null)
                    {
                        if (_selectedItem.Id == _selectedData.ReplicationJobNodeId)
                        {
                            /// if currently selected replace colour
                            _selectedItem.Color = extensions.ReplicationExtensions.GetColorForStatus(_selectedData.ReplicationJobStatusId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _toolBarError = ex.Message;
                _enableNodeButtonInProgress = false;
            }
        }
        /// <summary>
        /// Suspending is offered for every status except Suspended.
        /// </summary>
        private bool CanSuspendNode()
        {
            if (_selectedData == null)
            {
                return false;
            }
            if (_suspendNodeButtonInProgress)
            {
                return false;
            }

            if (_selectedData.ReplicationJobStatusId != BraroLio.Portal.Model.Enums.ReplicationJobStatuses.Suspended)

            {
                return true;
            }

            return false;
        }

        private async Task SuspendNode()
        {
            try
            {
                _toolBarError = string.Empty;

                if (_selectedData != null && CanSuspendNode())
                {
                    _suspendNodeButtonInProgress = true;
                    // Like EnableNode: the in-progress flag guards the call, then the detail is
                    // reloaded and the selected tree item's colour follows the new status.
                    await PortalService.Api.Core.ReplicationJobNode[_selectedData.ReplicationJobNodeId].SuspendNode();
                    _suspendNodeButtonInProgress = false;

                    await RefreshData(_selectedData.ReplicationJobNodeId);

                    if (_selectedItem != null)
                    {
                        if (_selectedItem.Id == _selectedData.ReplicationJobNodeId)
                        {
                            /// if currently selected replace colour
                            _selectedItem.Color = extensions.ReplicationExtensions.GetColorForStatus(_selectedData.ReplicationJobStatusId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _toolBarError = ex.Message;
                _suspendNodeButtonInProgress = false;
            }
        }
        /// <summary>
        /// After the delete the whole tree is rebuilt rather than the detail reloaded;
        /// _selectedData and _selectedItem still hold the deleted node until something else is
        /// selected.
        /// </summary>
        private async Task DeleteNode()
        {
            try
            {
                _toolBarError = string.Empty;

                if (_selectedData != null && _deleteNodeButtonInProgress == false)
                {
                    _deleteNodeButtonInProgress = true;
                    await PortalService.Api.Core.ReplicationJobNode[_selectedData.ReplicationJobNodeId].DeleteAsync();
                    _deleteNodeButtonInProgress = false;

                    await RefreshTree();
                }
            }
            catch (Exception ex)
            {
                _toolBarError = ex.Message;
                _deleteNodeButtonInProgress = false;
            }
        }

        private async Task PriorityChanged(int newValue)
        {
            try
            {
                _toolBarError = string.Empty;

                // Only priorities 1 to 299 are sent; values outside that range are ignored without
                // an error message.
                if (_selectedData != null && newValue > 0 && newValue < 300)
                {
                    Model.Interface.ReplicationJobDataUpdateDto updDto = new Model.Interface.ReplicationJobDataUpdateDto() { Priority = newValue };
                    await PortalService.Api.Core.ReplicationJobNode[_selectedData.ReplicationJobNodeId].UpdateAsync(updDto);
                    // The local detail is updated only after the server accepts the change, so a
                    // failed update leaves the shown value unchanged.
                    _selectedData.NodePriority = newValue;
                }
            }
            catch (Exception ex)
            {
                _toolBarError = ex.Message;
            }
        }
        private async Task SelectedLastTimeStampChanged(string newValue)
        {
            try
            {
                _toolBarError = string.Empty;

                // DateTime.TryParse uses the current culture, and text it cannot parse is ignored
                // without an error message or a server call.
                if (_selectedData != null && DateTime.TryParse(newValue, out DateTime dt))
                {
                    Model.Interface.ReplicationJobDataUpdateDto updDto = new Model.Interface.ReplicationJobDataUpdateDto() { LastTimestamp = dt };
                    await PortalService.Api.Core.ReplicationJobNode[_selectedData.ReplicationJobNodeId].UpdateAsync(updDto);
                    _selectedData.LastTimestamp = dt;
                }
            }
            catch (Exception ex)
            {
                _toolBarError = ex.Message;
            }
        }

        private async Task SelectedLastIntChanged(int? newValue)
        {
            try
            {
                _toolBarError = string.Empty;

                // An empty (null) input is ignored, so clearing the field does not clear
                // LastIntKey on the server.
                if (_selectedData != null && newValue != null)
                {
                    Model.Interface.ReplicationJobDataUpdateDto updDto = new Model.Interface.ReplicationJobDataUpdateDto() { LastIntKey = newValue.Value };
                    await PortalService.Api.Core.ReplicationJobNode[_selectedData.ReplicationJobNodeId].UpdateAsync(updDto);
                    _selectedData.LastIntKey = newValue.Value;
                }
            }
            catch (Exception ex)
            {
                _toolBarError = ex.Message;
            }
        }

        /// <summary>
        /// Running is offered only for Closed, New and Error; Running, Suspended and every other
        /// status return false.
        /// </summary>
        private bool CanRunJob()
        {
            if (_selectedData == null)
            {
                return false;
            }
            if (_runJobButtonInProgress)
            {
                return false;
            }

            if ((_selectedData.ReplicationJobStatusId == BraroLio.Portal.Model.Enums.ReplicationJobStatuses.Closed) ||
                (_selectedData.ReplicationJobStatusId == BraroLio.Portal.Model.Enums.ReplicationJobStatuses.New) ||
                (_selectedData.ReplicationJobStatusId == BraroLio.Portal.Model.Enums.ReplicationJobStatuses.Error)
                )
            {
                return true;
            }

            return false;
        }

        private async Task RunJob()
        {
            try
            {
                _toolBarError = string.Empty;

                if (_selectedData != null && CanRunJob())
                {
                    _runJobButtonInProgress = true;
                    // StartNode follows the same pattern as enable and suspend: the flag guards
                    // the call, then the detail is reloaded and the selected tree item's colour is
                    // updated to match the new status.
                    await PortalService.Api.Core.ReplicationJobNode[_selectedData.ReplicationJobNodeId].StartNode();
                    _runJobButtonInProgress = false;

                    await RefreshData(_selectedData.ReplicationJobNodeId);
                    if (_selectedItem != null)
                    {
                        if (_selectedItem.Id == _selectedData.ReplicationJobNodeId)
                        {
                            /// if currently selected replace colour
                            _selectedItem.Color = extensions.ReplicationExtensions.GetColorForStatus(_selectedData.ReplicationJobStatusId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _toolBarError = ex.Message;
                _runJobButtonInProgress = false;
            }
        }

    }

}
