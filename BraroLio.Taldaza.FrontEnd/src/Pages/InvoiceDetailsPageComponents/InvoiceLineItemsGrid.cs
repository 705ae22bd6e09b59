/*
 * Renders invoice line items as a MudDataGrid built entirely in code, with a selection checkbox
 * column, per-row dispute action and status columns, property columns and a toolbar. Checkbox
 * changes record each row's InvoiceLineId in a private set that persists across renders. The
 * toolbar reads that set to decide whether to offer the selected-lines action and passes a copy of
 * it upward. Each dispute action is forwarded to the parent through an event callback carrying a
 * line id, the selected ids, or nothing for the whole invoice; the component itself never changes
 * LineItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Controls.Helpers;

namespace BraroLio.Taldaza.FrontEnd.Pages.InvoiceDetailsPageComponents
{
    public class InvoiceLineItemsGrid : ComponentBase
    {
        /// <summary>
        /// Shared by every date column and applied through each PropertyColumn's Format parameter.
        /// </summary>
        private const string DateFormat = "dd-MMM-yyy";

        /// <summary>
        /// Used as the Icon of the raise-dispute button shown on rows that have no disputes yet.
        /// </summary>
        private const string RaiseDisputeIcon =
            "<g><rect fill=\"none\" height=\"24\" width=\"24\" x=\"0\"/></g><g><g><rect height=\"20\" transform=\"matrix(0.7075 -0.7067 0.7067 0.7075 -5.6854 13.7194)\" width=\"4\" x=\"11.73\" y=\"3.73\"/><rect height=\"8\" transform=\"matrix(0.707 -0.7072 0.7072 0.707 0.3157 11.246)\" width=\"4\" x=\"11.73\" y=\"1.24\"/><rect height=\"8\" transform=\"matrix(0.7071 -0.7071 0.7071 0.7071 -8.1722 7.7256)\" width=\"4\" x=\"3.24\" y=\"9.73\"/><rect height=\"2\" width=\"12\" x=\"1\" y=\"21\"/></g></g>";

        [Inject]
        private IDialogService Dialog { get; set; }

        [Parameter]
        [EditorRequired]
        public List<TaldazaInvoiceLineItemDto> LineItems { get; set; } = new();

        [Parameter]
        public EventCallback<int> OnRaiseDisputeClicked { get; set; }

        [Parameter]
        public EventCallback OnDisputeWholeInvoiceClicked { get; set; }

        /// <summary>
        /// Receives a snapshot list of the checked InvoiceLineId values, in the set's enumeration
        /// order, which HashSet does not guarantee.
        /// </summary>
        [Parameter]
        public EventCallback<List<int>> OnDisputeLineIItemsClicked { get; set; }

        /// <summary>
        /// Holds the InvoiceLineId values of checked rows; ids are added or removed only in
        /// OnSelectedItemsChanged, so a selection survives re-renders and changes to LineItems
        /// until its box is unchecked.
        /// </summary>
        HashSet<int> _selectedLineItems = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDataGrid<TaldazaInvoiceLineItemDto>>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            // The cast makes the value's type the grid's IEnumerable parameter type rather than
            // List.
            builder.AddComponentParameter(2, "Items", (IEnumerable<TaldazaInvoiceLineItemDto>)LineItems);
            builder.AddComponentParameter(3, "Filterable", false);
            builder.AddComponentParameter(4, "SortMode", SortMode.Multiple);
            builder.AddComponentParameter(5, "Striped", true);
            builder.AddComponentParameter(6, "Culture", CurrencyHelper.Culture);
            builder.AddComponentParameter(7, "Dense", true);
            // Method groups are converted to RenderFragment; each fragment runs with its own
            // builder, so sequence numbers inside it start again at 0.
            builder.AddAttribute(8, "ToolBarContent", (RenderFragment)BuildToolBar);
            builder.AddAttribute(9, "Columns", (RenderFragment)BuildColumns);
            builder.AddAttribute(10, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<TaldazaInvoiceLineItemDto>>(0);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildToolBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Justify", Justify.FlexEnd);
            builder.AddComponentParameter(2, "Spacing", 2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
            {
                // Re-evaluated on every render; the checkbox callbacks are created with this
                // component as receiver, so a checkbox change re-renders it and this button
                // appears or disappears accordingly.
                if (_selectedLineItems.Count > 0)
                {
                    // ToList gives the parent a separate list, so later checkbox changes don't
                    // alter what it received.
                    BuildToolBarButton(grid, 0, "Dispute Selected Lines",
                        async () => await OnDisputeLineIItemsClicked.InvokeAsync(_selectedLineItems.ToList()));
                }
                // Starting at 10 keeps this button's frames apart from the conditional button's 0
                // and 1, so the diff matches each button to itself whether or not the first one is
                // present.
                BuildToolBarButton(grid, 10, "Dispute Whole Invoice",
                    async () => await OnDisputeWholeInvoiceClicked.InvokeAsync());
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence and sequence+1 on the outer builder, so calls must start at least two
        /// apart; the button's own frames restart at 0 inside the item's fragment.
        /// </summary>
        private void BuildToolBarButton(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(0);
                item.AddComponentParameter(1, "Variant", Variant.Outlined);
                item.AddComponentParameter(2, "Color", Color.Warning);
                // Wrapping the delegate with this as receiver makes the component re-render after
                // the click completes.
                item.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                item.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildColumns(RenderTreeBuilder builder)
        {
            // Selection column, unsortable and untitled; each cell's checkbox shows and updates
            // its row's membership in _selectedLineItems.
            builder.OpenComponent<TemplateColumn<TaldazaInvoiceLineItemDto>>(0);
            builder.AddComponentParameter(1, "Sortable", (bool?)false);
            builder.AddAttribute(2, "CellTemplate", (RenderFragment<CellContext<TaldazaInvoiceLineItemDto>>)(context => cell =>
            {
                cell.OpenComponent<MudCheckBox<bool>>(0);
                // Rows that already have a dispute can't be checked.
                cell.AddComponentParameter(1, "Disabled", IsDisputeRaised(context.Item));
                cell.AddComponentParameter(2, "Value", GetSelectedStatus(context.Item));
                cell.AddComponentParameter(3, "ValueChanged",
                    EventCallback.Factory.Create<bool>(this, (bool val) => OnSelectedItemsChanged(context.Item, val)));
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            // Each helper call may use up to four sequence numbers from its start, so starts are
            // spaced 10 apart to avoid collisions.
            AddPropertyColumn(builder, 10, x => x.LineIdentifier, "Line No");
            AddTemplateColumn(builder, 20, "Actions", BuildActionsCell);
            AddTemplateColumn(builder, 30, "Dispute Status", BuildDisputeStatusCell);
            AddPropertyColumn(builder, 40, x => x.Description);
            AddPropertyColumn(builder, 50, x => x.TransactionDate, format: DateFormat);
            AddPropertyColumn(builder, 60, x => x.PeriodStart, format: DateFormat);
            AddPropertyColumn(builder, 70, x => x.PeriodEnd, format: DateFormat);
            AddPropertyColumn(builder, 80, x => x.ReadType);
            AddPropertyColumn(builder, 90, x => x.PrincipalAmount);
            AddPropertyColumn(builder, 100, x => x.Quantity);
            AddPropertyColumn(builder, 110, x => x.Rate);
            AddPropertyColumn(builder, 120, x => x.GstIndicator);
            AddPropertyColumn(builder, 130, x => x.AmountExclGst, format: "C");
            AddPropertyColumn(builder, 140, x => x.GstAmount, format: "C");
            AddPropertyColumn(builder, 150, x => x.AmountInclGst, format: "C");
            AddPropertyColumn(builder, 160, x => x.OldInvoiceNumber);
            AddPropertyColumn(builder, 170, x => x.OldInvoiceLineIdentifier);
            AddPropertyColumn(builder, 180, x => x.OverdueInvoiceNumber);
            AddPropertyColumn(builder, 190, x => x.OverdueInvoiceDate, format: DateFormat);
            AddPropertyColumn(builder, 200, x => x.AdjustmentIndicator);
            AddPropertyColumn(builder, 210, x => x.AdjustmentReason);
        }

        /// <summary>
        /// For example, a start of 50 with a format but no title writes the column at 50, Property
        /// at 51 and Format at 53, leaving 52 unused so positions stay fixed whichever optional
        /// parameters are set.
        /// </summary>
        private static void AddPropertyColumn<TProperty>(RenderTreeBuilder builder, int sequence,
            Expression<Func<TaldazaInvoiceLineItemDto, TProperty>> property, string title = null, string format = null)
        {
            builder.OpenComponent<PropertyColumn<TaldazaInvoiceLineItemDto, TProperty>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Property", property);
            // When no title is given, no Title parameter is set, leaving the grid's default
            // heading.
            if (title != null)
            {
                builder.AddComponentParameter(sequence + 2, "Title", title);
            }
            if (format != null)
            {
                // Formats such as "C" are applied by the grid, which was given
                // CurrencyHelper.Culture.
                builder.AddComponentParameter(sequence + 3, "Format", format);
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence through sequence+3; columns built here are never sortable.
        /// </summary>
        private static void AddTemplateColumn(RenderTreeBuilder builder, int sequence, string title,
            RenderFragment<CellContext<TaldazaInvoiceLineItemDto>> cellTemplate)
        {
            builder.OpenComponent<TemplateColumn<TaldazaInvoiceLineItemDto>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Sortable", (bool?)false);
            builder.AddComponentParameter(sequence + 2, "Title", title);
            builder.AddAttribute(sequence + 3, "CellTemplate", cellTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Rows with any dispute show a "Raised" chip; others get an icon button that passes the
        /// row's InvoiceLineId to OnRaiseDisputeClicked.
        /// </summary>
        private RenderFragment BuildActionsCell(CellContext<TaldazaInvoiceLineItemDto> context) => cell =>
        {
            cell.OpenComponent<MudStack>(0);
            cell.AddComponentParameter(1, "Row", true);
            cell.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
            {
                if (context.Item.DisputeDetails.Count > 0)
                {
                    stack.OpenComponent<MudChip<string>>(0);
                    stack.AddComponentParameter(1, "Color", Color.Error);
                    stack.AddComponentParameter(2, "Size", Size.Small);
                    stack.AddAttribute(3, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, "Raised")));
                    stack.CloseComponent();
                }
                else
                {
                    // Branch sequences start at 10, so switching between chip and button is diffed
                    // as replacing one component with another rather than updating the same one.
                    stack.OpenComponent<MudIconButton>(10);
                    stack.AddComponentParameter(11, "Size", Size.Small);
                    stack.AddComponentParameter(12, "Color", Color.Warning);
                    stack.AddComponentParameter(13, "Icon", RaiseDisputeIcon);
                    stack.AddComponentParameter(14, "aria-label", "raise dispute");
                    stack.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        async () => await OnRaiseDisputeClicked.InvokeAsync(context.Item.InvoiceLineId)));
                    stack.CloseComponent();
                }
            }));
            cell.CloseComponent();
        };

        private RenderFragment BuildDisputeStatusCell(CellContext<TaldazaInvoiceLineItemDto> context) => cell =>
        {
            cell.OpenComponent<MudStack>(0);
            cell.AddComponentParameter(1, "Row", true);
            cell.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
            {
                // Shows the StatusCode of the first dispute only, even when there are several, or
                // "-" when there are none.
                if (context.Item.DisputeDetails.Count > 0)
                {
                    stack.OpenComponent<MudText>(0);
                    stack.AddComponentParameter(1, "Typo", Typo.body2);
                    stack.AddAttribute(2, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(0, context.Item.DisputeDetails.First().StatusCode.ToString())));
                    stack.CloseComponent();
                }
                else
                {
                    // Sequences from 10 keep this branch's frames distinct from the other branch's
                    // at 0.
                    stack.OpenComponent<MudText>(10);
                    stack.AddComponentParameter(11, "Typo", Typo.body2);
                    stack.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(0, "-")));
                    stack.CloseComponent();
                }
            }));
            cell.CloseComponent();
        };

        /// <summary>
        /// Same test the action and status cells apply inline; used to disable the selection
        /// checkbox.
        /// </summary>
        private bool IsDisputeRaised(TaldazaInvoiceLineItemDto lineItem) => lineItem.DisputeDetails.Count > 0;

        /// <summary>
        /// Feeds the checkbox Value, so the box reflects the set on every render.
        /// </summary>
        private bool GetSelectedStatus(TaldazaInvoiceLineItemDto item)
            => _selectedLineItems.Contains(item.InvoiceLineId);

        /// <summary>
        /// Because the set is a HashSet, adding an id already present or removing one that isn't
        /// there has no effect.
        /// </summary>
        private void OnSelectedItemsChanged(TaldazaInvoiceLineItemDto item, bool isSelected)
        {
            if (isSelected)
            {
                _selectedLineItems.Add(item.InvoiceLineId);
            }
            else
            {
                _selectedLineItems.Remove(item.InvoiceLineId);
            }
        }
    }
}
