/*
 * Builds one T-SQL batch that reports per-site attributes, meter reads and invoice figures for an
 * account and its hierarchy over a date range, bucketed by a chosen resolution. Defaults fills in
 * Category and Series when they are unset. BuildSql then writes the whole script into SqlStatement
 * in order: date buckets, a day table, a per-day site list, optional demand and ratchet
 * enrichment, a #result table with one column per value parameter, padding rows for days with no
 * site, and a final grouped select. ValueParameters decides which optional SQL sections and
 * columns are emitted, and Account, FromDate and ToDate are passed as Dapper parameters rather
 * than spliced into the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Microsoft.Data.SqlClient;
using BraroLio.Common.Enums;
using BraroLio.Common.Exceptions.DataServices;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models.DataServices;




namespace BraroLio.Portal.Service.DataServices.Providers;

/// <summary>
/// Data service whose BuildSql output depends on ResolutionPeriod, ResolutionSize, Category and
/// ValueParameters from the base class.
/// </summary>
public class AlsalioSiteAttributeQuery : DataService
{


    public AlsalioSiteAttributeQuery(AlsalioSiteAttributeServiceProvider parent) : base(parent)
    {
    }

    /// <summary>
    /// Sets Category to "ReadDateTime" and Series to "SiteAccount" only when they are not already
    /// set, then runs the base defaults. Category is read again at the final select, where
    /// "InvoiceMonth" switches grouping to the invoice end date.
    /// </summary>
    protected override void Defaults()
    {
        this.Category = !HasCategory() ? "ReadDateTime" : this.Category;
        this.Series = !HasSeries() ? "SiteAccount" : this.Series;

        base.Defaults();
    }

    /// <summary>
    /// Maps ResolutionPeriod to a T-SQL datepart name for DATE_BUCKET and DATEADD. A null period
    /// and any unlisted value both give "day". The name is written into the SQL text because a
    /// datepart cannot be passed as a parameter.
    /// </summary>
    private string GetTsqlIntervalString()
    {
        switch (ResolutionPeriod.GetValueOrDefault(DateTimePeriods.Day))
        {
            case DateTimePeriods.Hour:
                return "hour";

            case DateTimePeriods.Minute:
                return "minute";

            case DateTimePeriods.Day:
                return "day";

            case DateTimePeriods.Week:
                return "week";

            case DateTimePeriods.Month:
                return "month";

            case DateTimePeriods.Quarter:
                return "quarter";

            case DateTimePeriods.Year:
                return "year";
        
            default: 
                return "day";
        }



    }
    protected override void BuildSql()
    {
        var sb = new System.Text.StringBuilder();
        // DynamicParameters turns these properties into @AccountNumber, @FromDate and @ToDate,
        // which the script below refers to by those exact names.
        SqlParameters.AddDynamicParams(new
        {
            AccountNumber = Account,
            FromDate,
            ToDate
        });

        // DATE_BUCKET aligns every bucket to @BucketOrigin. Week buckets use their own fixed
        // origin, so each week starts on that origin's weekday. All other periods use an origin
        // that falls on the first of a month and at midnight.
        var originDate = this.ResolutionPeriod == DateTimePeriods.Week ? new DateOnly(2024, 5, 5) : new DateOnly(1901, 1, 1);
        sb.AppendLine($"declare @BucketOrigin  DateTIme = '{originDate:yyyyMMdd}'");

        var tsqlValueInterval = GetTsqlIntervalString();
        // ResolutionSize defaults to 1 and sets how many dateparts go into each bucket. For
        // example, Day with a size of 7 gives seven-day buckets.
        var tsqlValue = ResolutionSize.GetValueOrDefault(1);
        
        // #DateRange runs from the bucket containing @FromDate to the bucket containing @ToDate
        // inclusive, and each EndDate is one minute before the next start. For example, Month size
        // 1 from mid-January to early March gives three buckets: Jan, Feb and Mar. The loop
        // counter caps how many buckets can be made. #DayTable holds one row per DimDate day in
        // range, with the start of the bucket holding that day's midnight and Periods, the count
        // of buckets starting inside the day (24 for hourly, 1 for daily).
        sb.AppendLine($@"

DECLARE @AcctId INT = (	SELECT Id FROM finance.Accounts WHERE AccountNumber = @AccountNumber );

-- Create the date range categories 
Drop table if exists #DateRange;
create table #DateRange (StartDate datetime primary key clustered , EndDate datetime      );

declare @StartDate datetime = Date_bucket(  {tsqlValueInterval} , {tsqlValue} , @FromDate ,@BucketOrigin ); 
declare @EndDate datetime = Date_bucket(   {tsqlValueInterval} ,{tsqlValue} , @ToDate ,@BucketOrigin ); 
declare @NextDate datetime;
declare @loops int = 0 ;
while @StartDate <= @EndDate and @loops < 107700 
begin
    set @NextDate = DateAdd(  {tsqlValueInterval} , {tsqlValue} , @StartDate );
    insert into #DateRange values ( @StartDate , DateAdd( minute , -1 , @NextDate ));
    set @StartDate = @NextDate;
    set @loops = @loops + 1;
end

-- Build a Day Table 

Drop table if exists #DayTable;
CREATE TABLE #DayTable
(
    DayDate DATE NOT NULL PRIMARY KEY CLUSTERED,
    StartDate DATETIME ,
    Periods int not null default 0
);

insert into #DayTable ( DayDate , StartDate  , periods )
select d.d , r.StartDate,  (  select count(*) from #DateRange r where  r.StartDate >=  d.d and  r.startDate <  DateAdd( day ,1 ,d.D) ) as Periods
from DimDate d 
left join #DateRange r on d.D >= r.StartDate and d.D <= r.EndDate
where d >= @FromDate and d <= @ToDate;
");

      sb.AppendLine(@"/* Build the Site Map */");
      // #sList keeps one row per day and site (key D, SiteCode). It covers accounts in the
      // hierarchy that are active on that day, matched to meter-data sites by Nmi, plus the billed
      // invoice covering the day. The invoice uses a left join, so InvoiceNumberId is null when
      // none exists. MAX picks a single value when several accounts or invoices map to the same
      // site and day.
      sb.AppendLine(@"

-- Get the sites

drop table if exists #sList;
CREATE TABLE #sList
(
    Site_Id INT NOT NULL,
    accountNumber VARCHAR(50),
    siteCode VARCHAR(50),
    D DATE,
    StartDate DATETIME,
    Primary Key clustered ( D, SiteCode ) ,
    Periods Int , 
    AccountId INT , 
    InvoiceNumberId INT ,
    InvoiceNumber VARCHAR(50) ,
    NetworkDemandRegister nVarchar(50) ,
    NetworkDemandRatchet nVarchar(50) , 
    NetworkDemandLookBack int , 
    RatchetValue Decimal(24,6) , 
    RatchetLastDate DateTime ,
    RatchetFirstDate DateTime , 
    RatchetMax Decimal(24,6) ,
    BilledQty Decimal(24,6) ,
    InvoiceFromDate DateTime ,
    InvoiceToDate DateTime ,
    TimeOfMaxKVA DATETIME,
    TimeOfMaxKW DATETIME,
);



INSERT INTO #sList (Site_Id, accountNumber, siteCode , D , periods  , accountId , InvoiceNumberId , InvoiceNumber , StartDate, InvoiceToDate )
SELECT max(ms.id), max(a.AccountNumber), s.SiteName , d.DayDate ,  max(d.Periods), max(a.id) , max(i.id) , max(i.InvoiceNumber) , max(d.StartDate), Max(i.PeriodToDate)
FROM finance.Account_Hierarchy(@AcctId) x
inner join #DayTable d on 1=1
INNER JOIN finance.accounts a ON a.id = x.accountId AND  d.DayDate between  a.ActualStartDate  AND a.ActualEndDate
INNER JOIN market.Sites s ON s.Id = a.SiteId
INNER JOIN meterData.Sites ms ON ms.SiteIdentifier = s.Nmi
left join [finance].[Invoices] i on i.AccountId = a.id and d.dayDate between i.[PeriodFromDate] and i.[PeriodToDate] and i.IsBilled=1 
WHERE 1=1
GROUP BY   d.DayDate , s.SiteName ;
");
        var invoiceBillingList = new List<string> { "BilledActualDemandKw", "BilledActualDemandKVA" };

        // Time-of-max values are loaded only when a billed actual demand column is requested. They
        // come from invoice attributes selected by type id, and only for rows that have an
        // invoice.
        if (ValueParameters.Any(n => invoiceBillingList.Contains(n.Name)))
        {
           sb.AppendLine(@"update #sList set TimeOfMaxKVA = (select top 1 StringValue from finance.InvoiceAttribute ia where [#sList].InvoiceNumberId = ia.InvoiceId and ia.AttributeTypeId = 18) where InvoiceNumberId is not null;
update #sList set TimeOfMaxKW = (select top 1 StringValue from finance.InvoiceAttribute ia where [#sList].InvoiceNumberId = ia.InvoiceId and ia.AttributeTypeId = 17) where InvoiceNumberId is not null;");
            sb.AppendLine("");
        }



        var capacityList = new List<string> { "Capacity", "BilledCapacity", "RecordedCapacity" };
        // Ratchet enrichment runs whenever any capacity column is requested, because the Capacity,
        // BilledCapacity and RecordedCapacity expressions read columns that only this section
        // fills.
        if (ValueParameters.Any(x => capacityList.Contains(x.Name)))
        {
            // For each site-day this section finds the network demand product item with valid JSON
            // ratchet config, then takes the ratchet value and period start covering the day.
            // RatchetFirstDate goes back lookback-minus-one months, so a lookback of 12 moves it
            // back 11 months. It then moves forward to the latest reset entry starting on or
            // before the day and ending after that first date. RatchetMax is the largest history
            // value overlapping the first and last dates. BilledQty is the largest invoice line
            // quantity for the register on that day.
            sb.AppendLine(@"
with part1 as 
(
select s.siteCode,  s.d , p.Name as Register , json_value(p.demandConfiguration , '$.Ratchet.Name') as RatchetName 
, Convert( int ,  json_value(p.demandConfiguration , '$.Ratchet.MonthsToLookBack')) as RatchetMonthsToLookBack
from #sList s 
inner join Finance.AccountProduct ap on ap.AccountId = s.AccountId and ap.FromDate <= s.D and ap.toDate >= s.D
inner join product.products pp on pp.name = ap.ProductName and pp.TariffType  = 'Network'
inner join product.ProductItems p on p.ProductName = pp.name 
   and p.calcType in ( 'DemandKVA' , 'DemandKW' ) 
   and p.demandConfiguration is not null 
   and  IsJson(p.demandConfiguration) = 1
   and p.NetworkComponentCode = 'Demand'
)
Update #sList set NetworkDemandRatchet = p.RatchetName , NetworkDemandLookBack = p.RatchetMonthsToLookBack , NetworkDemandRegister = p.Register
from #sList s
inner join part1 p on p.d = s.d and p.siteCode = s.siteCode ;

Update #sList set RatchetValue = ( select top 1 r.value from [finance].[RatchetHistoryItems] r where r.site = [#sList].siteCode and [#sList].d between r.FromDate and r.ToDate  and r.RatchetName= [#slist].NetworkDemandRatchet)
where [#sList].NetworkDemandRatchet is not  null ;

Update #sList set RatchetValue = ( select top 1 r.value from [finance].[RatchetHistoryItems] r where r.site = [#sList].siteCode and [#sList].d between r.FromDate and r.ToDate  and r.RatchetName= [#slist].NetworkDemandRatchet)
where [#sList].NetworkDemandRatchet is not  null ;

Update #sList set RatchetLastDate = ( select top 1 r.FromDate from [finance].[RatchetHistoryItems] r where r.site = [#sList].siteCode and [#sList].d between r.FromDate and r.ToDate  and r.RatchetName= [#slist].NetworkDemandRatchet)
where [#sList].NetworkDemandRatchet is not  null ;
 

Update #sList set RatchetFirstDate =  dateAdd( month , -1 * ([#sList].NetworkDemandLookBack -1 ), [#sList].d )
where [#sList].NetworkDemandRatchet is not  null ;


;
with A as ( 

select s.d , s.siteCode  , max( r.FromDate ) as ResetDate
from #sList s 
inner join  [finance].[RatchetHistoryItems] r  on r.site = s.siteCode 
            and r.FromDate <= s.d
            and r.RatchetName= s.NetworkDemandRatchet 
            and r.reset = 1 
            and r.toDate > s.RatchetFirstDate
group by s.d , s.siteCode            

)
Update #sList set RatchetFirstDate = A.ResetDate from #sList s inner join A on A.siteCode = s.siteCode and A.d = s.d ;

 
Update #sList set RatchetMax = ( select max(r.value) from [finance].[RatchetHistoryItems] r where r.site = [#sList].siteCode and  r.ToDate >= [#sList].RatchetFirstDate and r.FromDate <=  [#sList].RatchetLastDate and r.RatchetName= [#sList].NetworkDemandRatchet)
where [#sList].NetworkDemandRatchet is not  null ;

Update #sList 
set BilledQty = ( select max( i.Qty ) from finance.InvoiceLineItems i 
                        where i.Invoice_Id = [#sList].InvoiceNumberId 
                        and i.[ProductItemId] = [#sList].NetworkDemandRegister 
                        and i.fromDate <= [#sList].d and i.toDate >= [#sList].d
                        )
where [#sList].NetworkDemandRegister is not  null ;
 




                ");

        }




        sb.AppendLine("drop table if exists #result ;");
        // #result is keyed by bucket start, day and site-account. Each value parameter adds one
        // column whose SQL type follows its DataParameterType.
        sb.AppendLine(
            "create table #result ( StartDate DateTime not null ,  D Date not null ,  [SiteAccount] varchar(100) not null , primary key clustered ( startDate , d, [SiteAccount] ) , ProRate float, InvoiceToDate DateTime, TimeOfMaxKVA DATETIME,    TimeOfMaxKW DATETIME  ");
        foreach (var term in ValueParameters)
        {
            switch (term.Type)
            {
                case DataParameterType.String:
                    sb.AppendLine($" , [{term.ColName}] varchar(100) ");
                    break;
                case DataParameterType.Double:
                    sb.AppendLine($" , [{term.ColName}] decimal(30,6) ");
                    break;
                case DataParameterType.Long:
                    sb.AppendLine($" , [{term.ColName}] int ");
                    break;
                case DataParameterType.Date:
                    sb.AppendLine($" , [{term.ColName}] DateTime ");
                    break;
                
            }
        }

        sb.AppendLine(" );");
        sb.AppendLine("");
        sb.AppendLine("");


        // The insert column list and the select list below must keep the same order: the fixed
        // columns first, then ValueParameters in enumeration order, as in the loops at 279 and
        // 288.
        sb.AppendLine(
            "insert into #result ( StartDate , D , [SiteAccount], ProRate, s.InvoiceToDate, TimeOfMaxKVA, TimeOfMaxKW");

        foreach (var column in ValueParameters)
        {
            sb.AppendLine($" , [{column.ColName}] ");
        }

        sb.AppendLine(" ) ");

        // SiteAccount is the site code, a space, then the account number. ProRate is one over the
        // number of buckets starting that day, so hourly buckets (24) give 1/24. Zero or one
        // bucket gives 1.
        sb.AppendLine(
            $"select s.StartDate , s.D , siteCode + ' ' + accountNumber ,    ( case when s.periods <= 1 then 1 else 1.0 / s.periods end) as ProRate, s.InvoiceToDate, s.TimeOfMaxKVA, s.TimeOfMaxKW ");
        // Each value parameter becomes one select expression chosen by Name. An unknown name
        // throws DataServiceExecutionError while the SQL is being built, so no statement is
        // produced.
        foreach (var term in ValueParameters)
        {
            switch (term.Name)
            {
                // Role lookups take the party of an active standing-data role covering the day.
                // With top 1 and no order by, any one of several matches may be returned.
                case "FRMP":
                    sb.AppendLine(
                        $",  ( Select top 1 [Party] from market.StandingDataRoles x where x.nmi = S.SiteCode and [Role] = 'FRMP' and x.active=1 and s.d between x.FromDate and x.toDate  ) as [{term.ColName}] ");
                    break;

                case "LNSP":
                    sb.AppendLine(
                        $",  ( Select top 1 [Party] from market.StandingDataRoles x where x.nmi = S.SiteCode and [Role] = 'LNSP' and x.active=1 and s.d between x.FromDate and x.toDate  ) as [{term.ColName}] ");
                    break;

                case "MDP":
                    sb.AppendLine(
                        $",  ( Select top 1 [Party] from market.StandingDataRoles x where x.nmi = S.SiteCode and [Role] = 'MDP' and x.active=1 and s.d between x.FromDate and x.toDate  ) as [{term.ColName}] ");
                    break;

                // A site-day is 'Active' only when all three checks hold: its FRMP party is listed
                // in OrganisationParticipant, an active master record has status 'A', and an
                // active meter has status 'C'.
                case "SiteActive":
                    sb.AppendLine($@",  ( 
    case when 
        exists      ( select 1 from [market].[StandingDataRoles] x
                    where x.nmi=s.siteCode and  s.d  between x.FromDate and x.ToDate and x.active=1  and x.[Role] ='FRMP'  and x.Party in ( select Participant from market.OrganisationParticipant  )) 
        and exists      ( select 1 from [market].[standingDataMasters] x
                    where x.nmi=s.siteCode and  s.D  between x.FromDate and x.ToDate and x.active=1  and x.Status ='A' ) 
        and Exists ( select 1 from [market].[StandingDataMeters] x
                    where x.nmi=s.siteCode and  s.d  between x.FromDate and x.ToDate and x.active=1  and x.Status ='C' )
        then 'Active' else 'Inactive' end ) as [{term.ColName}] ");
                    break;

                // Joins the distinct network tariff codes of current energy registers for the day
                // into one space-separated string in code order. It is null when there are none.
                case "Tariff":
                    sb.AppendLine(
                        $@",  ( select STRING_AGG( NetworkTariffCode , ' ' )  within group (order by NetworkTariffCode )
                from (   select distinct x.[NetworkTariffCode]  from [market].[StandingDataMeterRegisters] x  
                where x.nmi=s.siteCode and  s.D  between x.FromDate and x.ToDate and x.active=1  and x.status = 'C' and NetworkTariffCode <> 'NOTAPPLIC' 
                and [UnitOfMeasure] in ('wh' , 'kwh' , 'MWh' ) ) as TariffCodes )   as [{term.ColName}] ");
                    break;

                case "MeterType":
                    sb.AppendLine(
                        $@",  ( select STRING_AGG(InstallationTypeCode , ' ' )  within group (order by InstallationTypeCode )
        from (   select distinct x.InstallationTypeCode  from [market].[StandingDataMeters] x  
                 where x.nmi=s.siteCode and  s.D  between x.FromDate and x.ToDate and x.active=1  and x.status = 'C'    ) as MeterTypes )  as   [{term.ColName}] ");
                    break;

                // ReadType comes from the read picked by the outer apply below. 0 maps to Interval
                // and 1 to Index; any other value, including no read at all, maps to Missing.
                case "ReadType":
                    sb.AppendLine(
                        $@",  (case when  R.ReadType =0 then 'Interval' when R.ReadType=1 then 'Index' else 'Missing' end ) as   [{term.ColName}] ");
                    break;

                case "Meters":
                    sb.AppendLine(
                        $@",  ( select Count(*)  from [market].[StandingDataMeters] x  where x.nmi=s.siteCode and  s.D  between x.FromDate and x.ToDate and x.active=1  and x.status = 'C'  ) as [{term.ColName}] ");
                    break;

                case "ReadQuality":
                    sb.AppendLine(
                        $@",  Isnull( r.qualityName , 'Missing') as [{term.ColName}] ");
                    break;

                // These three read expressions use the read row from the outer apply and are null
                // for days without a current read.
                case "Consumption":
                    sb.AppendLine($",  (r.ExportValue) as [{term.ColName}] ");
                    break;

                case "Generation":
                    // Generation is the import value with its sign flipped, while Net adds export
                    // and import as stored.
                    sb.AppendLine($",  (-1 *  r.ImportValue) as [{term.ColName}] ");
                    break;

                case "Net":
                    sb.AppendLine($",  (r.ExportValue + r.ImportValue) as [{term.ColName}] ");
                    break;

                // The three capacity expressions read the ratchet columns filled by the section at
                // 178.
                case "Capacity"
                    : 
                    sb.AppendLine($",  ( s.RatchetMax  ) as [{term.ColName}] ");
                    break;

                case "BilledCapacity":
                    sb.AppendLine($",  (s.BilledQty  ) as [{term.ColName}] ");
                    break;

                case "RecordedCapacity":
                    sb.AppendLine($",  ( s.RatchetValue  ) as [{term.ColName}] ");
                    break;



                // Billed measures come from invoice history items of the day's invoice whose
                // From..To range covers the day. They are null when the day has no billed invoice.
                case "BilledAvgDailyPeak":
                    sb.AppendLine(
                        $",  ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'AvgDailyPeak'  ) as [{term.ColName}] ");
                    break;

                case "BilledAvgDailyShoulder":
                    sb.AppendLine(
                        $",   ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'AvgDailyShoulder'  ) as [{term.ColName}] ");
                    break;

                case "BilledAvgDailyOffPeak":
                    sb.AppendLine(
                        $",  ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'AvgDailyOffPeak'  ) as [{term.ColName}] ");
                    break;

                case "BilledAvgDailyGeneration":
                    sb.AppendLine(
                        $",   ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'AvgDailyGeneration'  ) as [{term.ColName}] ");
                    break;

                case "BilledAvgDailyControlledLoad":
                    sb.AppendLine(
                        $",  ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'AvgDailyControlledLoad'  ) as [{term.ColName}] ");
                    break;
                case "BilledAvgDailyUsage":
                    sb.AppendLine(
                        $",  ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'AvgDailyUsage'  ) as [{term.ColName}] ");
                        break;

                // The demand pair here goes with the TimeOfMaxKW and TimeOfMaxKVA columns filled
                // at 168, which the final select can add to the grouping.
                case "BilledActualDemandKw":
                    sb.AppendLine(
                        $",  ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'ActualDemandKW'  ) as [{term.ColName}] ");
                    break;

                case "BilledActualDemandKVA":
                    sb.AppendLine(
                        $",  ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'ActualDemandKVA'  ) as [{term.ColName}] ");
                    break;

                // Power factor is the kW measure divided by the kVA measure. NULLIF turns a zero
                // kVA into null, so the result is null instead of a divide-by-zero error.
                case "BilledPowerFactor":
                    sb.AppendLine(",  (( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'ActualDemandKW'  )  ");
                    sb.AppendLine(
                        $"/  NULLIF(( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'ActualDemandKVA'  ),0)) as [{term.ColName}] ");
                    break;


                case "CO2 Emission":
                    sb.AppendLine(
                        ",  ( select top 1 [Value] ");

                    // At day resolution the CO2 value is split per day over the history item's
                    // inclusive period, so a 30-day item is divided by 30.
                    if (ResolutionPeriod == DateTimePeriods.Day)
                    {
                        sb.AppendLine("/ ( dateDiff( day , x.[from] , x.[to] ) + 1 ) ");
                    }
                    sb.AppendLine(" from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'CO2'  ) as [{x.ColName}] ");
                    break;

                case "BilledDayKw":

                    sb.AppendLine(
                        $",   ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'DayKw'  ) as [{term.ColName}] ");
                    break;

                case "BilledDayNetKwh":
                    sb.AppendLine(
                        $",  ( select top 1 [Value] from [finance].[InvoiceHistoryItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and s.d between x.[From] and x.[to] and measure = 'DayNetKWh'  ) as [{term.ColName}] ");
                    break;

                case "Invoice":
                    sb.AppendLine($",  (s.InvoiceNumber ) as [{term.ColName}] ");
                    break;

                case "InvoiceDollars":
                    // Spreads the invoice subtotal evenly over its inclusive day count. For
                    // example, a 31-day invoice gives each day subtotal/31.
                    sb.AppendLine(
                        $",   ( select top 1 [subtotal]/ ( dateDiff( day , x.[PeriodFromDate] , x.[PeriodToDate] ) + 1 )  from [finance].[Invoices] x where x.[id] = S.InvoiceNumberId  ) as [{term.ColName}] ");
                    break;

                case "Invoice Total":
                    sb.AppendLine(
                        $",   ( select top 1 [total] from [finance].[Invoices] x where x.[id] = S.InvoiceNumberId  ) as [{term.ColName}] ");
                    break;

                case "InvoiceFromDate":
                    sb.AppendLine($",   ( select top 1 [PeriodFromDate] from [finance].[Invoices] x where x.[id] = S.InvoiceNumberId  ) as [{term.ColName}] ");
                    break;

                case "InvoiceRetailDollars":
                    // Sums each line's per-day share, its total over its inclusive days, across
                    // billed lines with category 1 that cover the day. The next two cases do the
                    // same for category 10 and for all other categories.
                    sb.AppendLine(
                        $",  ( select   Sum([total] /( dateDiff( day , x.[fromDate] , x.[toDate] ) + 1 )) from [finance].[InvoiceLineItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and x.billItem=1  and x.category=1 and s.d between x.fromDate and x.toDate   )  as [{term.ColName}] ");
                    break;

                case "InvoiceNetworkDollars":
                    sb.AppendLine(
                        $",  ( select  Sum([total] / ( dateDiff( day , x.[fromDate] , x.[toDate] ) + 1 )) from [finance].[InvoiceLineItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and x.billItem=1  and x.category=10 and s.d between x.fromDate and x.toDate  )  as [{term.ColName}] ");
                    break;

                case "InvoiceOtherDollars":
                    sb.AppendLine(
                        $",  ( select Sum([total] / ( dateDiff( day , x.[fromDate] , x.[toDate] ) + 1 )) from [finance].[InvoiceLineItems] x where x.[Invoice_Id] = S.InvoiceNumberId  and x.billItem=1  and x.category not in (1,10) and s.d between x.fromDate and x.toDate  ) as [{term.ColName}] ");
                    break;

                default:
                    throw new DataServiceExecutionError("Unknown Column Name " + term.Name);
            }
        }

        sb.AppendLine();

        // The outer apply picks one current-version read for the site and day. Because it is
        // outer, site-days without a read still reach #result, with null read values.
        sb.AppendLine(@"
from #sList s    
outer apply 
( select top 1 r.ExportValue , r.ImportValue , q.QualityCode , q.QualityName  , r.ReadType 
from  meterData.SiteReads r 
left join [meterData].[ReadQualities] q on q.Id = r.ReadQuality
where r.ParentSite_Id = s.Site_Id and r.ReadDate = s.D  and r.IsCurrentVersion=1 
) r 
");
        sb.AppendLine();
    

        // Days in #DayTable with no #sList row get a bare #result row holding only key and
        // ProRate. When #sList holds exactly one distinct account number, that site-account is
        // reused; otherwise, including an empty #sList, the row is labelled 'NODATA'.
        sb.AppendLine(
            @"if exists ( 
        select 1 from #dayTable dt left join #sList s on s.D = dt.DayDate   where s.d is null 
        )
        begin 
            declare @SiteAccount varchar(50) ;
            declare @discreteSiteAcct int  ;
            select @SiteAccount = Max(siteCode + ' ' + accountNumber)  ,  @discreteSiteAcct = Count( distinct accountNumber) from #sList  
 
            if @discreteSiteAcct <> 1 begin 
                Set @SiteAccount = 'NODATA'
            end 
            insert into #result ( d , [SiteAccount] , StartDate , ProRate )
            select dt.dayDate , @SiteAccount , dt.StartDate  ,   ( case when dt.periods <= 1 then 1 else 1.0 / dt.periods end)   from #dayTable dt left join #sList s on s.D = dt.DayDate   where s.d is null 
        end");

        // Collects the time-of-max column names that get appended to GROUP BY in whichever final
        // select is built.
        var timeOfMax = string.Empty;

        sb.AppendLine();
        // Day and longer resolutions, and a null ResolutionPeriod, group #result rows straight by
        // bucket start. Only Minute and Hour fall through to the #DateRange join further down.
        if (ResolutionPeriod !=DateTimePeriods.Minute && ResolutionPeriod != DateTimePeriods.Hour)
        {
            sb.AppendLine(@"select  r.[SiteAccount]");

            if (Category == "InvoiceMonth")
            {
                // InvoiceMonth is the first day of InvoiceToDate's month, built by counting whole
                // months from date zero and adding them back.
                sb.AppendLine(", r.InvoiceToDate, DATEADD(MONTH, DATEDIFF(MONTH, 0, r.InvoiceToDate ), 0) AS InvoiceMonth ");
            }
            else
            {
                sb.AppendLine(@", r.STartDate as [ReadDateTime] ");
            }
            foreach (var column in ValueParameters)
            {
                // The timeOfMax variable collects ", " and the time column of every demand column
                // seen. Those times are what get added to GROUP BY.
                if (column.Type == DataParameterType.String || column.Type == DataParameterType.Long)
                    switch (column.Name)
                    {
                        case "BilledActualDemandKVA":
                            timeOfMax += ", TimeOfMaxKVA";
                            sb.AppendLine($@",  Isnull(MAX(r.[{column.ColName}]),0) as [{column.ColName}], TimeOfMaxKVA ");
                            break;

                        case "BilledActualDemandKw":
                            timeOfMax += ", TimeOfMaxKW";
                            sb.AppendLine($@",  Isnull(MAX(r.[{column.ColName}]),0) as [{column.ColName}], TimeOfMaxKW ");
                            break;

                        default:
                             sb.AppendLine($@",  Isnull(MAX(r.[{column.ColName}]),0) as [{column.ColName}] ");
                            break;

                    }
            
                else if (column.Type == DataParameterType.Date)
                    sb.Append($",MAX(r.[{column.ColName}]) as [{column.ColName}]");
                else
                    switch (column.Name)
                    {
                        case "BilledActualDemandKVA":
                            timeOfMax += ", TimeOfMaxKVA";
                            sb.AppendLine($@",  Isnull(MAX(r.[{column.ColName}]),0) as [{column.ColName}], TimeOfMaxKVA ");
                            break;

                        case "BilledActualDemandKw":
                            timeOfMax += ", TimeOfMaxKW";
                            sb.AppendLine($@",  Isnull(MAX(r.[{column.ColName}]),0) as [{column.ColName}], TimeOfMaxKW ");
                            break;

                        // These capacity and peak-demand columns take the largest daily value in
                        // the group instead of adding days together.
                        case "BilledCapacity":
                        case "BilledDayKw":
                        case "Capacity":
                        case "RecordedCapacity":

                                sb.AppendLine(@$",  Isnull(MAX(r.[{column.ColName}]),0) as [{column.ColName}] ");

                            break;
                        default:

                            // All other numeric columns are summed across the days in the group.
                            // For example, daily Consumption in a month bucket adds up to the
                            // month total.
                            sb.AppendLine(@$",  Isnull(Sum(r.[{column.ColName}]),0) as [{column.ColName}] ");
                            break;
                    }
            }
            sb.AppendLine("from #result r ");

            if (Category == "InvoiceMonth")
            {
                // Rows without a billed invoice are left out of invoice-month grouping. The chosen
                // time-of-max columns are added to the grouping, so there is one row per distinct
                // time value.
                sb.AppendLine($" where InvoiceToDate is not null group by r.InvoiceToDate  , r.[SiteAccount] {timeOfMax} order by r.InvoiceToDate , r.[SiteAccount]");

            }
            else
            {
                // Without invoice-month grouping, rows are grouped and ordered by bucket start and
                // site-account, plus any chosen time-of-max columns.
                sb.AppendLine($" group by r.StartDate , r.[SiteAccount] {timeOfMax} order by r.StartDate, r.[SiteAccount]");
            }

            this.SqlStatement = sb.ToString();
            return;
        }


        // For minute and hour resolution the select is driven from #DateRange, so every sub-day
        // bucket yields a row. Buckets with no result show 'NODATA'.
        sb.AppendLine(@"select  dr.STartDate as [ReadDateTime] ,  isnull( r.[SiteAccount] ,'NODATA') as [SiteAccount] , r.InvoiceToDate, DATEADD(MONTH, DATEDIFF(MONTH, 0, r.InvoiceToDate ), 0) AS InvoiceMonth");
        foreach (var column in ValueParameters)
        {
            if (column.Type == DataParameterType.String || column.Type == DataParameterType.Long)
            {
                // String and long columns take the MAX of the day's value for each bucket without
                // a zero default, so empty buckets stay null.
                sb.AppendLine($@",  MAX(r.[{column.ColName}]) as [{column.ColName}] ");
            }
            else if (column.Type == DataParameterType.Date)
            {
                sb.Append($",MAX(r.[{column.ColName}]) as [{column.ColName}]");
            }
            else
            {
                switch (column.Name)
                {
                    case "BilledActualDemandKVA":
                        timeOfMax += ", TimeOfMaxKVA";
                        sb.AppendLine($@",  MAX(r.[{column.ColName}]) as [{column.ColName}], TimeOfMaxKVA ");
                        break;

                    case "BilledActualDemandKw":
                        timeOfMax += ", TimeOfMaxKW";
                        sb.AppendLine($@",  MAX(r.[{column.ColName}]) as [{column.ColName}], TimeOfMaxKW ");
                        break;

                    case "BilledCapacity":
                    case "BilledDayKw":
                    case "Capacity":
                    case "RecordedCapacity":

                        sb.AppendLine(@$",  MAX(r.[{column.ColName}]) as [{column.ColName}] ");

                        break;

                    default:

                        // Sub-day buckets get the daily value times ProRate. With hourly buckets,
                        // each hour receives 1/24 of the day's amount.
                        sb.AppendLine(
                            $",  Sum(r.[{column.ColName}] * R.ProRate  ) as [{column.ColName}] ");
                        break;
                }

                
            }
        }

        // A bucket matches a result row when it starts at or after the row's StartDate (the day's
        // midnight bucket) and ends before the next midnight. That way every hourly bucket from
        // 00:00 to 23:00 joins that day's row.
        sb.AppendLine(
            $@"  
    from #DateRange dr left join #result r on dr.StartDate >= r.StartDate and dr.EndDate < r.StartDate + 1     
    group by dr.StartDate , r.InvoiceToDate, r.[SiteAccount] {timeOfMax}
    order by ReadDateTime, r.InvoiceToDate , [SiteAccount]");

        // SqlStatement holds the full batch; no SQL runs inside BuildSql itself.
        this.SqlStatement = sb.ToString();
    }
}
