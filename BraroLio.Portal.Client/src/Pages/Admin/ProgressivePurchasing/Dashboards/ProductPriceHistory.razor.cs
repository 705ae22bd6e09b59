/*
 * Shows a product's price history as a Plotly candlestick chart in an authorized Blazor component.
 * Each time parameters are set, OnParametersSet either builds a layout holding only a centred "No
 * Data Available" note when no CandleGraphModel is supplied, or calls LoadCandleGraph to rebuild
 * the trace list and layout from the model's series. Both _chartData and _chartLayout are replaced
 * with new objects on each rebuild rather than edited in place.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using Plotly.Blazor.Traces.CandlestickLib;
using Plotly.Blazor.LayoutLib;
using BraroLio.Portal.Model.Models.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards;

[Authorize]
public partial class ProductPriceHistory : ComponentBase
{
    private PlotlyChart? _chart;
    private readonly Config _chartConfig = new()
    {
        Responsive = true
    };

    private List<ITrace> _chartData;
    private Layout _chartLayout;
    [Parameter] public CandleGraphModel CandleGraphModel { get; set; }

    protected override void OnParametersSet()
    {
        var fontSize = 20;

        // A null model gets only a placeholder layout, with no axes or title.
        if (CandleGraphModel == null)
        {
            _chartLayout = new Layout
            {
                Annotations = new List<Annotation>
                {
                    new Annotation
                    {
                        // Paper coordinates run from 0 to 1 across the plotting area, so 0.5, 0.5
                        // centres the note, and ShowArrow false leaves it as a bare label.
                        X = 0.5,
                        Y = 0.5,
                        XRef = "paper",
                        YRef = "paper",
                        Text = "No Data Available",
                        ShowArrow = false,
                        Font = new Plotly.Blazor.LayoutLib.AnnotationLib.Font { Size = fontSize }
                    }
                }
            };
        }
        else
        {
            LoadCandleGraph();
        }
    }

    /// <summary>
    /// Called from OnParametersSet only when the model is non-null, but its null-conditional reads
    /// would let it run without a model, giving empty series and an empty title.
    /// </summary>
    protected void LoadCandleGraph()
    {
        const int topMargin = 40;
        const int bottomMargin = 30;
        const string increasingColour = "#00C759";
        const string decreasingColour = "#F34E3E";
        const string fontColour = "#000000";


        var title = CandleGraphModel == null ? string.Empty : $"Price History for {CandleGraphModel?.ProductName}";

        _chartData = new List<ITrace>
        {
            new Candlestick
            {
                // Plotly pairs these arrays by index, so the i-th entry of X, Open, High, Low and
                // Close together form one candle and the series are expected to be the same
                // length.
                X = CandleGraphModel?.CandleStickX?.ToArray(),
                Open = CandleGraphModel?.Open?.ToArray(),
                High = CandleGraphModel?.High?.ToArray(),
                Low = CandleGraphModel?.Low?.ToArray(),
                Close = CandleGraphModel?.Close?.ToArray(),
                Increasing = new Increasing
                {
                    Line = new Plotly.Blazor.Traces.CandlestickLib.IncreasingLib.Line { Color = increasingColour },
                    FillColor = increasingColour
                },
                Decreasing = new Decreasing
                {
                    Line = new Plotly.Blazor.Traces.CandlestickLib.DecreasingLib.Line { Color = decreasingColour },
                    FillColor = decreasingColour
                }
            }
        };

        // The 40-pixel top and 30-pixel bottom margins replace Plotly's defaults, and every piece
        // of text is set black explicitly.
        _chartLayout = new Layout
        {
            Title = new Title { Text = title, Font = new Plotly.Blazor.LayoutLib.TitleLib.Font { Color = fontColour } },
            Margin = new Margin { T = topMargin, B = bottomMargin },
            XAxis = new List<XAxis>
            {
                new XAxis()
                {
                    Title = new Plotly.Blazor.LayoutLib.XAxisLib.Title { Font = new Plotly.Blazor.LayoutLib.XAxisLib.TitleLib.Font { Color = fontColour } },
                    TickFont = new Plotly.Blazor.LayoutLib.XAxisLib.TickFont { Color = fontColour }
                }
            },
            YAxis = new List<YAxis>
            {
                new YAxis()
                {
                    // Only the y axis has title text, labelling prices in $/MWh; the x axis title
                    // sets just a font colour and so shows no text.
                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                        { Text = "$/MWh", Font = new Plotly.Blazor.LayoutLib.YAxisLib.TitleLib.Font { Color = fontColour } },
                    TickFont = new Plotly.Blazor.LayoutLib.YAxisLib.TickFont { Color = fontColour }
                }
            }
        };
    }
}
