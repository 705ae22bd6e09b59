/*
 * Renders a card holding a sort-order radio group and a tree view of the case's comparison
 * hierarchy, built in code with RenderTreeBuilder. OnParametersSet copies the hierarchy from Model
 * before each render. The radio group and tree selection only raise the parent's callbacks, so the
 * parent owns sort order and selection. Expansion state is written directly onto each
 * TreeNodeModel.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using MudBlazor;

using BraroLio.Settlements.FrontEnd.Components;
using BraroLio.Settlements.FrontEnd.Models;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents;

[Authorize]
public class CaseComparisonHierarchy : ComponentBase
{
    /// <summary>
    /// Refreshed from Model every time parameters are set, so the tree always follows the hierarchy
    /// object the parent passed last.
    /// </summary>
    private Case.CaseViewModel.CaseHierarchy _hierarchies = new();

    [Parameter, EditorRequired]
    public Case.CaseViewModel Model { get; set; } = default!;

    protected override void OnParametersSet()
    {
        _hierarchies = Model.CaseHierarchyData;
    }

    [Parameter]
    public EventCallback<TreeNodeModel> OnSelectedTreeNodeChanged { get; set; }

    [Parameter]
    public EventCallback<int> OnSortOrderChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioSettlementCard>(0);
        builder.AddComponentParameter(1, "Text", "Hierarchy");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildCardContent);
        builder.CloseComponent();
    }

    private void BuildCardContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(3);
        builder.AddComponentParameter(4, "Typo", Typo.body1);
        builder.AddComponentParameter(5, "Class", "pt-0");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, "Sort:")));
        builder.CloseComponent();

        builder.OpenComponent<MudRadioGroup<int>>(9);
        // The checked option is read from the model on each render, so it shows whatever sort
        // order the parent stores after OnSortOrderChanged.
        builder.AddComponentParameter(10, "Value", Model.CaseHierarchyData.SelectedSortOrder);
        builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<int>(this, OnSortOrderChanged));
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(group =>
        {
            // Each option uses sequence numbers sequence to sequence+5, so option 13 takes 13–18,
            // option 20 takes 20–25 and option 27 takes 27–32; the steps of seven keep the options
            // from sharing a number.
            AddSortOption(group, 13, 1, "Diff");
            AddSortOption(group, 20, 2, "Size");
            AddSortOption(group, 27, 3, "Alphabetical");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTreeView<TreeNodeModel>>(34);
        builder.AddComponentParameter(35, "Items", ToTreeItems(_hierarchies.ComparisonTreeNodes));
        builder.AddComponentParameter(36, "Hover", true);
        builder.AddComponentParameter(37, "SelectedValueChanged", EventCallback.Factory.Create<TreeNodeModel>(this, OnSelectedTreeNodeChanged));
        // Reads the node from data.Value and passes on the prebuilt child items, so the nesting
        // comes from ToTreeItems rather than from this template.
        builder.AddAttribute(38, "ItemTemplate", (RenderFragment<TreeItemData<TreeNodeModel>>)(data => item =>
        {
            var node = data.Value!;
            item.OpenComponent<MudTreeViewItem<TreeNodeModel>>(39);
            item.AddComponentParameter(40, "Text", node.NodeText);
            item.AddComponentParameter(41, "EndIcon", node.Icon);
            item.AddComponentParameter(42, "EndIconColor", node.Color);
            item.AddComponentParameter(43, "Items", data.Children);
            item.AddComponentParameter(44, "Value", node);
            item.AddComponentParameter(45, "Expanded", node.IsExpanded);
            // Writing the flag back onto the node keeps an item open or closed across re-renders,
            // because Expanded is read from node.IsExpanded each time.
            item.AddComponentParameter(46, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, expanded => node.IsExpanded = expanded));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Recurses once per tree level; for example, a node with two leaf children becomes one
    /// expandable item holding two items that have Expandable false and empty child lists.
    /// </summary>
    private static List<TreeItemData<TreeNodeModel>> ToTreeItems(IEnumerable<TreeNodeModel> nodes) =>
        nodes.Select(n => new TreeItemData<TreeNodeModel> { Value = n, Expandable = n.Children.Count > 0, Children = ToTreeItems(n.Children) }).ToList();

    private static void AddSortOption(RenderTreeBuilder builder, int sequence, int value, string text)
    {
        builder.OpenComponent<MudRadio<int>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        builder.AddComponentParameter(sequence + 2, "Color", Color.Primary);
        builder.AddComponentParameter(sequence + 3, "Size", Size.Small);
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(label => label.AddContent(sequence + 5, text)));
        builder.CloseComponent();
    }
}
