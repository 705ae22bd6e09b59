/*
 * Pairs a timestamp with a price; Date() returns that timestamp converted through ToDateOnly.
 */
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Controls.ViewModels;

public class DailyPrice
{
    public DateTime DateTime { get; set; }
    public decimal Price { get; set; }

    public DateOnly Date()
    {
        return DateTime.ToDateOnly();
    }
}
