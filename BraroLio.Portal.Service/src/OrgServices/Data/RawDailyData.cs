/*
 * Returns one account's daily meter-read version records for a date range as a DailyMeterReadData.
 * Execute first awaits the permission check inherited from BaseAccountDataService, which yields
 * the account id used to filter rows. It then sets a default twelve-month range that the
 * "fromDate" and "toDate" parameters may replace. Finally it runs a single untracked query that
 * projects each row into a DailyValue.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Settlements.FrontEnd.SharedModel.Enums;

namespace BraroLio.Portal.Service.OrgServices.Data;

public class RawDailyData : BaseAccountDataService, IDataProvider
{
	/// <summary>
	/// Kept so the result reports the account number the caller passed, while the query filters on
	/// the id returned by the permission check.
	/// </summary>
	private readonly string _accountNumber;

	public RawDailyData(InternalContext internalContext, string accountNumber) : base(internalContext, accountNumber)
	{
		_accountNumber = accountNumber;
	}

	public async Task<BaseDashboardModel?> Execute(Dictionary<string, string> parameters)
	{
		var accountId = await IsHavePermissionToAccessData();

		// Default range: last 12 months
		var (fromDate, toDate) = DateExtensions.GetMonthRange(DateTime.Today, -12, 0);

		// Override range if user passed query params
		fromDate = parameters.GetDateParam("fromDate", fromDate);
		toDate	=	parameters.GetDateParam("toDate", toDate);

		var stopwatch = System.Diagnostics.Stopwatch.StartNew();

		// Both range ends are inclusive, and rows are read without change tracking because they
		// are only returned.
		var values =await (from r in InternalContext.CoreRepo.MeterReadVersions.Items.AsNoTracking()
			where r.AccountId == accountId
			     && r.ReadDate >= fromDate
			     && r.ReadDate <= toDate
			select new DailyMeterReadData.DailyValue
			{
				DataVersion = r.DataVersion,
				ReadDate = r.ReadDate,
				Export = r.Export,
				Import = r.Import,
				Interval = r.Interval,
				MaxKVA = r.MaxKVA,
				MaxKw = r.MaxKw,
				OffPeak = r.OffPeak,
				Peak = r.Peak,
				ReadingTimeStampUtc = r.ReadingTimeStampUtc,
				ReadQuality = r.ReadQuality,
				ReadType = r.ReadType,
				Shoulder = r.Shoulder,
				SiteCode = r.SiteCode
			}).ToListAsync();

		// Logs the time in milliseconds from just before the query until its results were loaded.
		Console.WriteLine($"Daily - {stopwatch.ElapsedMilliseconds}");
		return new DailyMeterReadData()
		{
			Account = _accountNumber, FromDate = fromDate, ToDate = toDate, Values = values
		};
	}
}
