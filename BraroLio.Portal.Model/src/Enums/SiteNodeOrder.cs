/*
 * Explicit values 1 to 7, so sorting by value keeps declaration order.
 */
namespace BraroLio.Portal.Model.Enums;
public enum SiteNodeOrder
{
    NetworkNode = 1,
    MeterCoordinator = 2,
    MeterDataProvider = 3,
    MPB = 4,
    ConnectionStatus = 5,
    SiteType = 6,
    EmbeddedNetwork = 7
}
