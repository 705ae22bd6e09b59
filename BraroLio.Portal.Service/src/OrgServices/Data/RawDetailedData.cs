/*
 * Returns one account's raw meter reads for a date range as a RawMeterReadData, following the same
 * steps as the daily provider but with a one-month default range. The permission check supplies
 * the account id, and the optional "fromDate" and "toDate" parameters replace the range ends. An
 * untracked query then projects each read into a ReadValueRecord.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Settlements.FrontEnd.SharedModel.Enums;

namespace BraroLio.Portal.Service.OrgServices.Data;

public class RawDetailedData : BaseAccountDataService, IDataProvider
{
	private readonly string _accountNumber;

	public RawDetailedData(InternalContext internalContext, string accountNumber) : base(internalContext, accountNumber)
	{
		_accountNumber = accountNumber;
	}

	public async Task<BaseDashboardModel?> Execute(Dictionary<string, string> parameters)
	{
		var accountId = await IsHavePermissionToAccessData();

		// Default range: last 1 month
		var (fromDate, toDate) = DateExtensions.GetMonthRange(DateTime.Today, -1, 0);

		// Override range if user passed query params
		fromDate = parameters.GetDateParam("fromDate", fromDate);
		toDate	=	parameters.GetDateParam("toDate", toDate);

		var stopwatch = System.Diagnostics.Stopwatch.StartNew();

		var values =await (from r in InternalContext.CoreRepo.MeterReads.Items.AsNoTracking()
			where r.AccountId == accountId
			     && r.ReadDate >= fromDate
			     && r.ReadDate <= toDate
			select new RawMeterReadData.ReadValueRecord()
			{
				// Joins the separate date and time-of-day columns into one timestamp, and casts
				// ReadType into the RawReadDirection enum.
				ReadDateTime = r.ReadDate.Add(r.ReadTime.ToTimeSpan()), 
				Interval = r.Interval,
				ReadQuality = r.ReadQuality,
				ReadType = (RawMeterReadData.RawReadDirection)r.ReadType,
				Channel = r.Channel,
				ChannelType = r.ChannelType,
				ReadValue = r.ReadValue,
				RegisterId = r.RegisterId,
				SerialNumber = r.SerialNumber,
				Tariff = r.Tariff,
				Tou = r.Tou
			}).ToListAsync();
		// Logs how many reads were fetched and the query time in milliseconds.
		Console.WriteLine($"Detailed  {values.Count}reads  in - {stopwatch.ElapsedMilliseconds}");

		return new RawMeterReadData()
		{
			Account = _accountNumber, FromDate = fromDate, ToDate = toDate, Values = values
		};
	}
}
