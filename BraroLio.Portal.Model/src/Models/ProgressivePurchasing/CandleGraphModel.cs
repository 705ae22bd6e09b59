/*
 * Carries a product name and one list of strings for each candlestick series: x values, open,
 * high, low and close.
 */
using System.Collections.Generic;

namespace BraroLio.Portal.Model.Models.ProgressivePurchasing;

public class CandleGraphModel
{
    public string ProductName { get; set; }
    public List<string> CandleStickX { get; set; }
    public List<string> Open { get; set; }
    public List<string> High { get; set; }
    public List<string> Low { get; set; }
    public List<string> Close { get; set; }
}
