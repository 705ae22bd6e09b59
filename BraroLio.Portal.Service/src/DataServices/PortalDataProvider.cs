/*
 * Looks up account rows in SQL Server through Dapper, filtered by org and by any mix of customer,
 * account and site codes. Each row also carries a comma-joined list of site codes from the
 * connections mapped to that account.
 */
using Dapper;
using System.Collections.Generic;
using System.Linq;
using BraroLio.Common.Exceptions.DataServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Service.DataServices;

public class PortalDataProvider : IPortalDataProvider
{
    private string _connectionString;
    public PortalDataProvider(string connectionString)
    {
        _connectionString = connectionString;
    }

    /// <summary>
    /// Org is always applied; a null or empty customer, account or site disables that filter
    /// through the ISNULL test, so passing only a site returns every account at that site in the
    /// org.
    /// </summary>
    public IEnumerable<AccountInfo> GetAccountInfo(string org, string customer, string account, string site)
    {
        // Without this, a call with all three filters empty would return every account in the org.
        if (!customer.HasValue() && !account.HasValue() && !site.HasValue())
        {
            throw new DataServiceInvalidArgumentException("At least one of Customer, Account, or Site must be provided");
        }

        using var conn = new Microsoft.Data.SqlClient.SqlConnection(_connectionString);

        // ToList runs the query while the connection is still open, before the using disposes it;
        // ConnectedSites is null for accounts with no mapped connections.
        return conn.Query<AccountInfo>(sql: $"""
            select O.OrgCode , C.CustomerCode , a.AccountNumber  ,  A.SiteCode, a.Active, a.ActualStartDate , a.ActualEndDate ,
            ( select STRING_AGG(CAST(c.siteCode AS nVarchar(max)), ',')
                from AccountChildConnectionMappings acm 
                inner join Connections c on  c.connectionId = acm.ConnectionId
                where acm.AccountId = a.AccountId
            )    as ConnectedSites 
            from Accounts a 
            inner join Customers c on c.CustomerId = a.CustomerId 
            inner join Orgs o on c.orgId = o.OrgId 
            where OrgCode = @OrgCode
            and  ( CustomerCode = @CustomerCode or ( ISNULL(@CustomerCode,'') = '' ) )
            and  ( AccountNumber = @AccountNumber or ( ISNULL(@AccountNumber,'') = '' ) )
            and  ( a.SiteCode = @SiteCode or ( ISNULL(@SiteCode,'') = '' ) )            
            """, param: new { OrgCode = org, CustomerCode = customer,AccountNumber= account ,SiteCode  = site }).ToList();

    }
}
