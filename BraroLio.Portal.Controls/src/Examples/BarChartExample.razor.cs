/*
 * Renders a demo AlsalioBarChart filled with random data. BuildRenderTree passes fixed titles, a
 * download file name, a height and a four-colour palette to the chart, along with the traces from
 * GenerateRandomBars. GenerateRandomBars builds _barNumber Bar traces through GenerateRandomBar,
 * which pairs twelve month labels with twelve random values and gives each trace a random
 * ten-digit name. Reload rebuilds the palette and the traces from the static settings.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.Traces;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Controls.Examples;

public partial class BarChartExample : ComponentBase
{
    private bool _showToolBar = true;
    private bool _barMode = true;
    private bool _showChart = true;
    private int _height = 400;
    private string _titleText = "Alsalio Bar Chart";
    private string _yTitleText = "Y-Axis";
    private string _imageFileName = "Alsalio_Chart";
    /// <summary>
    /// Static field initializers complete before any instance initializer runs, so the four static
    /// colours are already set when this list is built.
    /// </summary>
    private List<object> _colorWay = new() { _colorValue1, _colorValue2, _colorValue3, _colorValue4 };
    /// <summary>
    /// Number of traces per chart, each one bar series, so with 2 every month shows two bars side
    /// by side or stacked.
    /// </summary>
    private static int _barNumber = 2;
    private static string _colorValue1 = "#42A9A1";
    private static string _colorValue2 = "#71F1D5";
    private static string _colorValue3 = "#80869E";
    private static string _colorValue4 = "#66DAFF";
    private List<ITrace> _barChartData = GenerateRandomBars(_barNumber);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioBarChart>(0);
        builder.AddComponentParameter(1, "DownloadImageFileName", _imageFileName);
        builder.AddComponentParameter(2, "YTitle", _yTitleText);
        builder.AddComponentParameter(3, "Title", _titleText);
        builder.AddComponentParameter(4, "ShowToolBar", _showToolBar);
        // True gives grouped side-by-side bars, false stacks the series on top of each other.
        builder.AddComponentParameter(5, "BarMode", _barMode ? BarModeEnum.Group : BarModeEnum.Stack);
        builder.AddComponentParameter(6, "Data", _barChartData);
        builder.AddComponentParameter(7, "ColorWay", _colorWay);
        // The chart takes a CSS length, so 400 becomes "400px".
        builder.AddComponentParameter(8, "MinHeight", $"{_height}px");
        builder.CloseComponent();
    }

    private async Task Reload()
    {
        _colorWay = new List<object> { _colorValue1, _colorValue2, _colorValue3, _colorValue4 };
        _barChartData = GenerateRandomBars(_barNumber);

        // Flips _showChart off and back on around a 5 ms pause, so it ends at its starting value.
        _showChart = !_showChart; await Task.Delay(5); _showChart = !_showChart;
    }

    private static List<object> GenerateRandomNumbers(int count, int minValue, int maxValue)
    {
        // Rejects a count of zero or less, and a range where minValue is not below maxValue, so
        // equal bounds are refused too.
        if (count <= 0 || minValue >= maxValue)
        {
            throw new ArgumentException("Invalid input parameters");
        }

        var random = new Random();
        var numbers = new List<object>();

        for (var i = 0; i < count; i++)
        {
            // Random.Next excludes its upper bound, hence the + 1: with 1 and 100 the values run
            // from 1 to 100 inclusive. Each value is stored as a string, not a number.
            var randomNumber = random.Next(minValue, maxValue + 1);
            numbers.Add(randomNumber.ToString());
        }

        return numbers;
    }

    private static string GenerateNumberString(int length)
    {
        if (length <= 0)
        {
            throw new ArgumentException("Length must be greater than 0");
        }

        var random = new Random();
        var numberString = new char[length];

        for (var i = 0; i < length; i++)
        {
            // Adds 0 to 9 to the character code of '0', giving one random decimal digit per
            // position, so the name can begin with zeros.
            numberString[i] = (char)('0' + random.Next(10));
        }

        return new string(numberString);
    }

    private static Bar GenerateRandomBar()
    {
        return new()
        {
            X = new List<object> { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" },
            Y = GenerateRandomNumbers(12, 1, 100),
            Name = GenerateNumberString(10)
        };
    }

    private static List<ITrace> GenerateRandomBars(int barNumber)
    {
        var bars = new List<ITrace>();
        for (var i = 0; i < barNumber; i++)
        {
            bars.Add(GenerateRandomBar());
        }

        return bars;
    }
}
