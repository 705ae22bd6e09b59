/*
  Interval meter data (data service "IntervalMeterData", AlsalioCisMeterService) from the billing
  system's meter data: the reads of the accounts asked for and of every account under them.
  SQL Server. AlsalioCisMeterService.BuildSql fills the $(...) placeholders and binds
  @Account (account numbers, comma separated), @FromDate, @ToDate, @Tou (Retail or Network, null
  without a Tou series), @MinMinutes (the interval reads are first summed to buckets of this many
  minutes), @MaxSeries, @Pivot, @Pf (power factor from the demands) and @ActualStartDate.
*/
set nocount on;

declare @BaseDate datetime = '19000101';
declare @BaseDateWk datetime = '19000101'; -- a Monday
declare @From datetime = case when @ActualStartDate > @FromDate then @ActualStartDate else @FromDate end;
declare @To datetime = dateadd(day, 1, @ToDate);

-- The sites of the accounts (SL)
drop table if exists #SiteList;
select distinct ms.Id as Site_Id, a.AccountNumber
into #SiteList
from finance.Accounts p
cross apply finance.Account_Hierarchy(p.Id) h
inner join finance.Accounts a on a.Id = h.AccountId
inner join market.Sites s on s.Id = a.SiteId
inner join meterData.Sites ms on ms.SiteIdentifier = s.Nmi
where p.AccountNumber in (select trim(value) from string_split(@Account, ','))
  and a.ActualStartDate < @To and a.ActualEndDate >= @From;

-- Interval reads summed to @MinMinutes buckets (y) and basic reads by read day (z)
drop table if exists #Interval;
select sr.Id as SiteRead_Id, sr.ParentSite_Id, i.Device_Id,
    dateadd(minute, datediff(minute, @BaseDate, i.ReadDateTime) / @MinMinutes * @MinMinutes, @BaseDate) as ReadDateTime,
    sum(i.Value) as Value
into #Interval
from meterData.SiteReads sr
inner join meterData.IntervalReads i on i.SiteRead_Id = sr.Id
where sr.ParentSite_Id in (select Site_Id from #SiteList) and sr.IsCurrentVersion = 1 and sr.ReadType = 0
  and i.ReadDateTime >= @From and i.ReadDateTime < @To
group by sr.Id, sr.ParentSite_Id, i.Device_Id,
    dateadd(minute, datediff(minute, @BaseDate, i.ReadDateTime) / @MinMinutes * @MinMinutes, @BaseDate);

drop table if exists #Basic;
select sr.Id as SiteRead_Id, sr.ParentSite_Id, D.DeviceNumber, b.Device_Id, convert(datetime, sr.ReadDate) as ReadDateTime, b.Value
into #Basic
from meterData.SiteReads sr
inner join meterData.BasicReads b on b.SiteRead_Id = sr.Id
inner join meterData.Devices D on D.Id = b.Device_Id
where sr.ParentSite_Id in (select Site_Id from #SiteList) and sr.IsCurrentVersion = 1 and sr.ReadType <> 0
  and sr.ReadDate >= @From and sr.ReadDate < @To;

-- Time of use: each site's tariff time-of-use (of the @Tou kind), the class of each interval, and
-- each basic register's time-of-use
drop table if exists #IntervalTouSiteMap;
drop table if exists #TouTimeMap;
drop table if exists #BasicTouDeviceMap;
create table #IntervalTouSiteMap (ParentSite_Id int, Tou varchar(50));
create table #TouTimeMap (TouName varchar(50), ReadDateTime datetime, TouClassification varchar(50));
create table #BasicTouDeviceMap (ParentSite_Id int, DeviceNumber varchar(50), Tou varchar(50));
if @Tou is not null
begin
    insert into #IntervalTouSiteMap (ParentSite_Id, Tou)
    select distinct st.Site_Id, st.TouName from meterData.SiteTou st
    where st.Site_Id in (select Site_Id from #SiteList) and st.TouType = @Tou;

    insert into #TouTimeMap (TouName, ReadDateTime, TouClassification)
    select m.Tou, i.ReadDateTime, tp.TouClassification
    from (select distinct ReadDateTime from #Interval) i
    cross join (select distinct Tou from #IntervalTouSiteMap) m
    inner join meterData.TouPeriods tp on tp.TouName = m.Tou
        and convert(time, i.ReadDateTime) >= tp.FromTime and convert(time, i.ReadDateTime) < tp.ToTime
        and (tp.WeekdaysOnly = 0 or datediff(day, @BaseDateWk, i.ReadDateTime) % 7 < 5);

    insert into #BasicTouDeviceMap (ParentSite_Id, DeviceNumber, Tou)
    select D.ParentSite_Id, D.DeviceNumber, D.Tou from meterData.Devices D
    where D.ParentSite_Id in (select Site_Id from #SiteList);
end

-- One row per site, bucket and series, with the energy of each channel (E consumption, B generation,
-- Q leading and K lagging reactive)
drop table if exists #Rows;
create table #Rows (ReadDateTime datetime, Series nvarchar(200), IsInterval bit, Site_Id int,
    E decimal(24,6), B decimal(24,6), Q decimal(24,6), K decimal(24,6), ReadValue decimal(24,6));

insert into #Rows
select y.ReadDateTime, $(seriesIntervalSelect), 1, y.ParentSite_Id,
    sum(case when left(D.Channel, 1) = 'E' then y.Value end), sum(case when left(D.Channel, 1) = 'B' then y.Value end),
    sum(case when left(D.Channel, 1) = 'Q' then y.Value end), sum(case when left(D.Channel, 1) = 'K' then y.Value end),
    sum(y.Value)
from #Interval y
inner join #SiteList SL on SL.Site_Id = y.ParentSite_Id
inner join meterData.Sites S on S.Id = y.ParentSite_Id
inner join meterData.Devices D on D.Id = y.Device_Id
inner join meterData.SiteReads sr on sr.Id = y.SiteRead_Id
left join meterData.ReadQualities q on q.Id = sr.ReadQuality
$(intervalAdditionalJoins)
group by y.ReadDateTime, y.ParentSite_Id $(seriesIntervalGroupBy);

insert into #Rows
select z.ReadDateTime, $(seriesBasicSelect), 0, z.ParentSite_Id,
    sum(case when left(D.Channel, 1) = 'E' then z.Value end), sum(case when left(D.Channel, 1) = 'B' then z.Value end),
    sum(case when left(D.Channel, 1) = 'Q' then z.Value end), sum(case when left(D.Channel, 1) = 'K' then z.Value end),
    sum(z.Value)
from #Basic z
inner join #SiteList SL on SL.Site_Id = z.ParentSite_Id
inner join meterData.Sites S on S.Id = z.ParentSite_Id
inner join meterData.Devices D on D.Id = z.Device_Id
inner join meterData.SiteReads sr on sr.Id = z.SiteRead_Id
left join meterData.ReadQualities q on q.Id = sr.ReadQuality
$(basicAdditionalJoins)
group by z.ReadDateTime, z.ParentSite_Id $(seriesBasicGroupBy);

declare @ExpectedSites int = (select count(distinct Site_Id) from #SiteList);
declare @ExpectedIntervalSites int = (select count(distinct ParentSite_Id) from #Interval);
declare @ExpectedBasicSites int = (select count(distinct ParentSite_Id) from #Basic);

-- Totals per bucket of the resolution asked for; demands from the interval energy of a @MinMinutes bucket
drop table if exists #Out;
with t as (
    select ReadDateTime, Series,
        sum(E) as E, sum(B) as B, sum(Q) as Q, sum(K) as K, sum(ReadValue) as ReadValue,
        sum(case when IsInterval = 1 then E end) * 60.0 / @MinMinutes as kW,
        sqrt(square(sum(case when IsInterval = 1 then E end)) + square(isnull(sum(case when IsInterval = 1 then K end), 0) - isnull(sum(case when IsInterval = 1 then Q end), 0))) * 60.0 / @MinMinutes as kVA,
        count(distinct Site_Id) as Sites,
        count(distinct case when IsInterval = 1 then Site_Id end) as IntervalSites,
        count(distinct case when IsInterval = 0 then Site_Id end) as BasicSites
    from #Rows
    group by ReadDateTime, Series
)
select $(readDateTime) $(selectValueCols)
into #Out
from (
    select $(readDateTimeGrouping) as ReadDateTime, Series,
        sum(E) as [Consumption (E)],
        sum(B) as [Generation (B)],
        isnull(sum(E), 0) - isnull(sum(B), 0) as NetEnergy,
        max(Sites) as Sites,
        max(IntervalSites) as IntervalSites,
        max(BasicSites) as BasicSites,
        @ExpectedSites - max(Sites) as MissingSites,
        @ExpectedSites as ExpectedSites,
        @ExpectedIntervalSites as ExpectedIntervalSites,
        @ExpectedBasicSites as ExpectedBasicSites,
        max(kW) as DemandkW,
        max(kVA) as DemandkVA,
        sum(ReadValue) as ReadValue,
        sum(Q) as [Leading kvarh (Q)],
        sum(K) as [Lagging kvarh (K)],
        case when @Pf = 1 then max(kW) / nullif(max(kVA), 0)
             else sum(E) / nullif(sqrt(square(sum(E)) + square(isnull(sum(K), 0) - isnull(sum(Q), 0))), 0) end as Pf,
        count(*) as Period
    from t
    group by $(readDateTimeGrouping), Series
) x;

if @Pivot = 0
begin
    select * from #Out order by 1;
end
else
begin
    -- One column per series value (the @MaxSeries largest), holding the one value column asked for
    -- (#Out: 1 ReadDateTime, 2 the series, 3 the value).
    declare @seriesCol sysname = (select name from tempdb.sys.columns where object_id = object_id('tempdb..#Out') and column_id = 2);
    declare @valueCol sysname = (select name from tempdb.sys.columns where object_id = object_id('tempdb..#Out') and column_id = 3);
    declare @columns nvarchar(max);
    declare @sql nvarchar(max) = N'select @columns = string_agg(quotename(s), '','') from (select top (@MaxSeries) convert(nvarchar(200), '
        + quotename(@seriesCol) + N') as s from #Out group by ' + quotename(@seriesCol)
        + N' order by sum(' + quotename(@valueCol) + N') desc) c';
    exec sp_executesql @sql, N'@columns nvarchar(max) output, @MaxSeries int', @columns = @columns output, @MaxSeries = @MaxSeries;
    set @sql = N'select * from (select ReadDateTime, convert(nvarchar(200), ' + quotename(@seriesCol) + N') as s, '
        + quotename(@valueCol) + N' as v from #Out) o pivot (sum(v) for s in (' + @columns + N')) p order by ReadDateTime';
    exec sp_executesql @sql;
end
