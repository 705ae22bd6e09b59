using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface.ExternalData
{
    /// <summary>
    /// Access to The EMMS Database
    /// </summary>
    public interface IEmms : IDisposable
    {
        /// <summary>
        /// Get the billing calendar from EMMS
        /// </summary>
        /// <param name="fromLastUpdated">From date</param>
        /// <param name="logger"></param>
        /// <returns></returns>
        DbDataReader GetBillingCalendar(DateTime fromLastUpdated, ILogger? logger = null);

        /// <summary>
        /// Get the billing schedule from EMMS
        /// </summary>
        /// <param name="fromLastUpdated">From date</param>
        /// <returns></returns>
        DbDataReader GetBillingDayTrk(DateTime fromLastUpdated);
        /// <summary>
        /// Trading prices for one settlement date.
        /// </summary>
        DbDataReader GetTradingPriceData(DateTime settlementDate);
        /// <summary>
        /// A daily summary with no parameters.
        /// </summary>
        List<RrpDailySummary> GetRrpDailySummary();

        // Old Replicated Functions
        /// <summary>
        /// The TRANSMISSION_LOSS_FACTOR table is updated daily in the Data Warehouse
        /// </summary>
        /// <param name="fromLastUpdated"></param>
        /// <returns></returns>
        DbDataReader GetTransmissionLossFactor(DateTime fromLastUpdated);

        /// <summary>
        /// Rows changed since the date; the logger is optional.
        /// </summary>
        DbDataReader GetBillingRunTrk(DateTime fromLastUpdated, ILogger? logger = null);
        /// <summary>
        /// Rows changed since the given date, returned as a reader.
        /// </summary>
        DbDataReader GetDayTrk(DateTime fromLastUpdated);
        DbDataReader GetSetLocalAreaEnergy(DateTime fromLastUpdated);
        DbDataReader GetSetLocalAreaTni(DateTime fromLastUpdated);
        DbDataReader GetGstTransactionType(DateTime fromLastUpdated);
        /// <summary>
        /// Connection for the calls below that take one as an argument.
        /// </summary>
        DbConnection GetConnectionInfo();

        /// <summary>
        /// Totals with no filter.
        /// </summary>
        List<CpDataTotal> GetCpDataTotals();

        List<CpDataTotal> GetCpSmallGenDataTotals();

        /// <summary>
        /// Uses a connection the caller supplies and owns; version number and date select the rows.
        /// </summary>
        DbDataReader GetSetCpData(DbConnection dbConnection, DateTime settlementDate, int versionNo);

        /// <summary>
        /// Same pattern for small generator data.
        /// </summary>
        DbDataReader GetSetSmallGenData(DbConnection dbConnection, DateTime settlementDate, int versionNo);
    }
}
