/*
 * A Blazor page shows four placeholder skeletons for about a second each time its parameters are
 * set, then renders a grid with a date range picker and three bar charts. OnParametersSetAsync
 * starts SetLoading without awaiting it. SetLoading sets the shared _loading flag, waits, clears
 * the flag and calls StateHasChanged, which makes BuildRenderTree switch from skeletons to the
 * grid.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Threading.Tasks;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.Examples;

namespace BraroLio.Portal.Client.Pages.Accounts.DataContent
{
    [Authorize]
    public class GraphExample : ComponentBase
    {
        private const int SkeletonCount = 4;

        private bool _loading;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_loading)
            {
                // Each pass reuses sequence numbers 0 and 1, which Blazor accepts for identical
                // frames emitted in a loop.
                for (var i = 0; i < SkeletonCount; i++)
                {
                    builder.OpenComponent<MudSkeleton>(0);
                    builder.AddComponentParameter(1, "Height", "200px");
                    builder.CloseComponent();
                }

                // Returning here keeps the grid out of the tree while loading.
                return;
            }

            builder.OpenComponent<MudGrid>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderGridItems);
            builder.CloseComponent();
        }

        private static void RenderGridItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "md", 12);
            builder.AddComponentParameter(3, "lg", 6);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(picker =>
            {
                picker.OpenComponent<MudDateRangePicker>(0);
                picker.AddComponentParameter(1, "Margin", Margin.Dense);
                picker.AddComponentParameter(2, "Label", "Date range");
                picker.AddComponentParameter(3, "Variant", Variant.Outlined);
                picker.AddComponentParameter(4, "AnchorOrigin", Origin.BottomLeft);
                picker.CloseComponent();
            }));
            builder.CloseComponent();

            // The first chart spans all 12 columns, and the next two take 6 each, so they share
            // one row.
            RenderChartItem(builder, 12);
            RenderChartItem(builder, 6);
            RenderChartItem(builder, 6);
        }

        private static void RenderChartItem(RenderTreeBuilder builder, int columns)
        {
            builder.OpenComponent<MudItem>(10);
            builder.AddComponentParameter(11, "xs", columns);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<BarChartExample>(0);
                chart.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Override parameter to start the initial data load
        /// </summary>
        /// <returns>Async method</returns>
        protected override Task OnParametersSetAsync()
        {
            // SetLoading sets _loading before its first await, so the render that follows this
            // call already shows skeletons.
            SetLoading();
            return base.OnParametersSetAsync();
        }

        private async void SetLoading()
        {
            _loading = true;

            await Task.Delay(1000);

            _loading = false;

            // After the delay nothing else triggers a rerender from this async void method, so the
            // grid appears only because of this call.
            StateHasChanged();
        }

    }
}
