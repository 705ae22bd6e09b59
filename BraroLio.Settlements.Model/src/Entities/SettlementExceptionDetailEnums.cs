/*
 * Two enums describing a settlement exception detail: what kind of problem it is, and whether its
 * value is text, integer or decimal.
 */
namespace BraroLio.Settlements.Model.Entities
{
    public enum ExceptionDetailCategory
    {
        ConfigDifference,
        MissingData,
        MeterDataDifference
    }

    public enum ExceptionDetailFormat
    {
        Text, 
        Integer,
        Decimal,
    }
}
