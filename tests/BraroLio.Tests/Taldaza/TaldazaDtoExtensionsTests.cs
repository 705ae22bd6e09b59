/*
 * Tests the string-array extensions that parse CSV invoice file records (020, 100, 200, 400, 541,
 * 900, 914) into DTOs. The jurisdiction argument, or the record itself when that argument is null,
 * picks the column layout. A record of the wrong type, jurisdiction or length is expected to
 * throw.
 */
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Exceptions;
using BraroLio.Taldaza.SharedModel.Extensions;

namespace BraroLio.Tests.Taldaza;

public class TaldazaDtoExtensionsTests
{
    [Fact]
    public void An_invoice_summary_record_is_read_by_its_layout()
    {
        // This NSW-style summary has 15 fields; the expected unique number joins the trimmed INV1
        // with the 6102000000 and 7 fields.
        var nsw = "020,INV1 ,6102000000,7,20240101,20240131,Dist Co,11111111111,Retail Co,22222222222,Y,100.00,10.00,110.00,Y".Split(',');
        var summary = nsw.To020InvoiceSummaryProfile(null);
        Assert.Equal("INV1-61020000007", summary.UniqueInvoiceNumber);
        Assert.Equal("Dist Co", summary.DistributorName);
        Assert.Equal("110.00", summary.AmountInclGst);

        // This 16-field VIC-style layout builds no unique number, and its last field is read as
        // the line-item count.
        var vic = "020,INV2,20240101,20240131,Retail Co,22222222222,Dist Co,11111111111,Y,100.00,10.00,110.00,T1,T9,9,12".Split(',');
        summary = vic.To020InvoiceSummaryProfile(null);
        Assert.Equal(string.Empty, summary.UniqueInvoiceNumber);
        Assert.Equal("Dist Co", summary.DistributorName);
        Assert.Equal("12", summary.TotalInvoiceLineItems);

        // Dropping the last field leaves 14 fields, which the parser should report as a content
        // error rather than an invalid operation.
        Assert.Throws<BraroLioTaldazaFileContentError>(() => nsw[..14].To020InvoiceSummaryProfile(null));
    }

    [Fact]
    public void A_charge_record_without_an_adjustment_reason_shifts_its_columns()
    {
        // This record has 22 fields and is parsed with NSW passed in; R1 sits after OLD,20240105,N
        // and is read as the adjustment reason.
        var nsw = "100,INV1,L1,OLD,20240105,N,R1,6102000000,7,T01,1,20240101,20240131,PEAK,A,Peak energy,120.5,KWH,0.2,24.10,2.41,Y".Split(',');
        var line = nsw.To100TaldazaChargeRecordProfile(eTaldazaJurisdictionCode.NSW);
        Assert.Equal("R1", line.AdjustmentReason);
        Assert.Equal("Peak energy", line.Description);
        Assert.Equal("24.10", line.AmountExclGst);

        // This 21-field record has an old line identifier but no reason column, so Description
        // moves from index 15 to 14 and the same values must still come out.
        var vic = "100,INV1,L1,OLDL,OLD,20240105,N,6102000000,7,T01,20240101,20240131,PEAK,A,Peak energy,120.5,KWH,0.2,24.10,2.41,Y".Split(',');
        line = vic.To100TaldazaChargeRecordProfile(null);
        Assert.Equal("OLDL", line.OldInvoiceLineIdentifier);
        Assert.Equal("Peak energy", line.Description);
        Assert.Equal("24.10", line.AmountExclGst);

        // QLD is refused for this record with an invalid-operation error.
        Assert.Throws<BraroLioTaldazaInvalidOperation>(() => vic.To100TaldazaChargeRecordProfile(eTaldazaJurisdictionCode.QLD));
    }

    [Fact]
    public void Records_of_another_type_or_jurisdiction_are_refused()
    {
        // This 200 event-charge record is accepted for ACT but refused for VIC. The 541 parser
        // rejects it as the wrong type, while the 400 parser reports a content error.
        var eventCharge = "200,INV1,L1,,20240105,N,,6102000000,7,SO1,RSO1,RC1,Fee,20240105,1,EA,50,50.00,5.00,Y".Split(',');
        Assert.Equal("SO1", eventCharge.To200TaldazaEventChargeProfile(eTaldazaJurisdictionCode.ACT).NetworkServiceOrderRef);
        Assert.Throws<BraroLioTaldazaInvalidOperation>(() => eventCharge.To200TaldazaEventChargeProfile(eTaldazaJurisdictionCode.VIC));
        Assert.Throws<BraroLioTaldazaInvalidOperation>(() => eventCharge.To541TaldazaMdpChargeRecordProfile(null));
        Assert.Throws<BraroLioTaldazaFileContentError>(() => eventCharge.To400TaldazaGslChargeProfile(null));
    }

    [Fact]
    public void Interest_and_dispute_advice_records_are_read()
    {
        // This interest record is read with no jurisdiction; PrincipalAmount is the 500.00 field
        // that follows the 20231201 date.
        var interest = "900,INV1,L1,OLDL,OLD,20240105,N,6102000000,7,20231201,500.00,20231201,20231231,4.10,0.41,Y".Split(',');
        var line = interest.To900InterestChargeProfile(null);
        Assert.Equal("500.00", line.PrincipalAmount);
        Assert.Equal("20231231", line.PeriodEnd);

        // The 914 parser takes no jurisdiction argument.
        var advice = "914,INV1,L1,6102000000,7,CLSD,Resolved".Split(',').To914DisputeStatusAdviceProfile();
        Assert.Equal("CLSD", advice.NewDisputeStatusCode);
        Assert.Equal("Resolved", advice.Comments);
    }
}
