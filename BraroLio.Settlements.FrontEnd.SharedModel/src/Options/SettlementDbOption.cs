/*
 * Options holder with a section name constant and the portal database connection string.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel.Options;

public class SettlementDbOption
{
    public const string SECTION_NAME = "Settlement";

    public string PortalDbConnectionString { get; set; }
}
