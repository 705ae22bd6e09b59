/*
  Settlement data (data service "SettlementData", SettlementDataServiceQuery): totals of the wholesale
  settlement meter data (settlement.meterData, one row per site, channel and five-minute period of a
  settlement day). SQL Server. SettlementDataServiceQuery.BuildSql fills the $(...) placeholders and
  binds @FromDate, @ToDate, @SettlementCase, @SiteCode, @Participant (nulls leave their filter out),
  @AccountNumber, @OrgCode and the filters of $(whereClause).
*/
set nocount on;

declare @BaseDateWk datetime = '19000101'; -- a Monday

select $(categorySelect), $(seriesSelect), $(valuesSelect)
from settlement.meterData
where (@FromDate is null or settlementDate >= @FromDate)
  and (@ToDate is null or settlementDate <= @ToDate)
  and (@SettlementCase is null or SettlementCase = @SettlementCase)
  and (@SiteCode is null or NMI = @SiteCode)
  and (@Participant is null or ParticipantId in (select ParticipantId from settlement.Participants where ParticipantCode = @Participant))
  $(whereClause)
group by $(groupBy)
order by $(orderBy);
