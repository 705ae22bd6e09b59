/*
 * Fixed values for progressive purchasing: trading hour window, price change percentage, phone
 * country code and an edit time limit in minutes.
 */
namespace BraroLio.Common.Consts;

public class ProgressivePurchasingConstants
{
    public const int StartTradingHour = 10;
    public const int EndTradingHour = 11;
    public const int ChangePercentageNominationPrice = 10;
    public const string CountryCode = "+61";
    public const int MaximumEditTimeInMinute = 2;
}
