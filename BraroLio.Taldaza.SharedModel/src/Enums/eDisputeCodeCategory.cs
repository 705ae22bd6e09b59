/*
 * Dispute code categories; no member is 0, so an unset value is unnamed.
 */
namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eDisputeCodeCategory
{
    Configuration = 100,
    Tariff = 200,
    Quantity = 300,
    Other = 9999,
}
