/*
 * Builds XML request bodies as strings from verbatim interpolated templates. One is a
 * missing-meter-data notification for an NMI with its checksum, a role and a date range; the other
 * is a level-3 settlement reconciliation report request for an NMI and a settlement case.
 */
using BraroLio.Common.Extensions;

namespace BraroLio.MarketIntegration.Templates;

#nullable disable
public static class XmlTemplates
{
   

    /// <summary>
    /// Dates are written as yyyy-MM-dd, so any time of day in fromDate or toDate is dropped; the
    /// checksum goes into the NMI element's attribute and the role into the single RoleAssignment.
    /// </summary>
    public static string ElectricityProvideMeterRequestData(
        string nmi,
        char checksum,
        DateTime fromDate,
        DateTime toDate,
        string role)
    {
        return $@"<MeterDataMissingNotification xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""  >
  <MissingMeterData   xsi:type=""ase:ElectricityProvideMeterRequestData"">
    <NMI checksum=""{checksum}"">{nmi}</NMI>
    <NMIStandingData   xsi:type=""ase:ElectricityStandingData"">
      <RoleAssignments>
        <RoleAssignment>
          <Role>{role}</Role>
        </RoleAssignment>
      </RoleAssignments>
    </NMIStandingData>
    <RequestPeriod>
      <BeginDate>{fromDate:yyyy-MM-dd}</BeginDate>
      <EndDate>{toDate:yyyy-MM-dd}</EndDate>
    </RequestPeriod>
  </MissingMeterData>
</MeterDataMissingNotification>";
    }


    public static string GetMdmtLevel3SettlementReconciliationReportParameter(
        string nmi,
        int settlementCase
        )
    {
        // The NMI is upper-cased before insertion and the settlement case is written as a plain
        // integer.
        return
            $@"<ReportRequest xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <ReportParameters xsi:type=""ase:MDMTLevel3SettlementReconciliationReportParameters"">
    <ReportName>Level3SettlementReconciliation</ReportName>
    <SettlementCase>{settlementCase}</SettlementCase>
    <NMI>{nmi.ToUpper()}</NMI>
  </ReportParameters>
</ReportRequest>";
    }

}
