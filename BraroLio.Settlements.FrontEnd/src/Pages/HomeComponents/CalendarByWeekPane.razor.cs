/*
 * Feeds a week table: each parameter update takes Model.Weeks as rows, and style functions derive
 * inline CSS from each week's end month and case slots.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents;
using static Home.HomeViewModel;

public partial class CalendarByWeekPane : ComponentBase
{

    [Parameter, EditorRequired] public Home.HomeViewModel Model { get; set; } = default!;
    protected override void OnParametersSet()
    {
        _itemsByWeek = Model.Weeks;
    }

    private List<WeekItem> _itemsByWeek = new();

    /// <summary>
    /// Weeks ending in an even month, e.g. February (2 % 2 == 0), get aliceBlue; weeks ending in
    /// March get no style.
    /// </summary>
    private Func<WeekItem, int, string> _rowStyleFunction => (x,i) =>
    {
        if (x.To.Month % 2 == 0)
            return "background-color: aliceBlue;";
        else
            return "";
    };

    private Func<WeekItem, string> _cellStylePrelimFunction => (x) =>
    {
        // A week with no case in a slot gets an empty style, not null.
        return x.PrelimCase?.WeekCellCss() ?? string.Empty;
    };
    private Func<WeekItem, string> _cellStyleFinalFunction => (x) =>
    {
        return x.FinalCase?.WeekCellCss() ?? string.Empty;
    };
    private Func<WeekItem, string> _cellStyleRev1Function => (x) =>
    {
        return x.Rev1Case?.WeekCellCss() ?? string.Empty;
    };
    private Func<WeekItem, string> _cellStyleRev2Function => (x) =>
    {
        return x.Rev2Case?.WeekCellCss() ?? string.Empty;
    };
}
