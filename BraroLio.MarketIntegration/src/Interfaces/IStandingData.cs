/*
 * Defines the members every standing-data row exposes, from NMI, key and validity dates to the
 * parent Site and transaction ids. It also declares SourceType with the fixed values Market 0 and
 * Database 1.
 */
namespace BraroLio.MarketIntegration.Interfaces
{

    public interface IStandingData
    {
        Guid Id { get; set; }
        string Nmi { get; set; }

        string RecordName { get; }
        string Key { get;}

        bool Active { get; set; }
        DateTime CreationDate { get; set; }
        DateTime MaintenanceDate { get; set; }
        DateTime FromDate { get; set; }
        DateTime ToDate { get; set; }

        Guid? ParentSite_Id { get; set; }
        Guid? CreatedByTransaction_Id { get; set; }
        Guid? ModifiedByTransaction_Id { get; set; }
        string ToString();
    }
}

namespace BraroLio.MarketIntegration.Domain
{
    public enum SourceType
    {
        Market = 0,
        Database = 1,
    }
}
