/*
 * Turns one row, already split into a string array, into a profile object for its record type:
 * 020, 100, 541, 200, 400, 600, 900 or 914. Most methods first check that column 0 matches their
 * record type and that the column count fits, then copy columns by fixed position, so no dates or
 * amounts are parsed here. Where layouts differ by jurisdiction, a given jurisdiction chooses the
 * layout, while a null one lets the column count decide. Bad rows surface as
 * BraroLioTaldazaFileContentError or BraroLioTaldazaInvalidOperation, and in a few cases as
 * IndexOutOfRangeException from the array indexer.
 */
using Microsoft.Extensions.Logging.Abstractions;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Exceptions;

namespace BraroLio.Taldaza.SharedModel.Extensions
{
    public static class TaldazaDtoExtensions
    {
        /// <summary>
        /// Extension method to convert from TALDAZA raw Invoice Summary record to application specific invoice summary (020) profile model
        /// </summary>
        /// <param name="cols"></param>
        /// <param name="jurisdiction"></param>
        /// <returns>TaldazaInvoiceSummaryProfileDto</returns>
        public static TaldazaInvoiceSummaryProfileDto To020InvoiceSummaryProfile(this string[] cols, eTaldazaJurisdictionCode? jurisdiction)
        {
            TaldazaInvoiceSummaryProfileDto invoice020 = new TaldazaInvoiceSummaryProfileDto();

            // A 15-column row with no jurisdiction, or any NSW, QLD or ACT row, uses this layout.
            // When a jurisdiction is given, the column count is not checked: a shorter row throws
            // IndexOutOfRangeException and extra columns are ignored. A 15-column VIC or SA row
            // goes to the branch below and fails there at cols[15]. Column 0 is never compared
            // with "020".
            if ((cols.Length == 15 && jurisdiction is null) || (jurisdiction is eTaldazaJurisdictionCode.NSW or eTaldazaJurisdictionCode.QLD or eTaldazaJurisdictionCode.ACT))
            {
                invoice020.RecordType = cols[0].Trim();
                invoice020.InvoiceNumber = cols[1].Trim();
                invoice020.Nmi = cols[2].Trim();
                invoice020.CheckSum = cols[3].Trim();
                invoice020.InvoiceDate = cols[4].Trim();
                invoice020.DueDate = cols[5].Trim();
                invoice020.DistributorName = cols[6].Trim();
                invoice020.DistributorAbn = cols[7].Trim();
                invoice020.RetailerName = cols[8].Trim();
                invoice020.RetailerAbn = cols[9].Trim();
                invoice020.GstTaxInvoiceStatus = cols[10].Trim();
                invoice020.AmountExclGst = cols[11].Trim();
                invoice020.AmountGst = cols[12].Trim();
                invoice020.AmountInclGst = cols[13].Trim();
                invoice020.GstIndicator = cols[14].Trim();
                // Joins the invoice number, a hyphen, then the NMI and checksum with no separator:
                // InvoiceNumber "A1", Nmi "N9" and CheckSum "7" give "A1-N97".
                invoice020.UniqueInvoiceNumber = invoice020.InvoiceNumber.Trim() + "-" + invoice020.Nmi.Trim() + invoice020.CheckSum.Trim();
            }
            else if ((cols.Length == 16 && jurisdiction is null) || (jurisdiction is eTaldazaJurisdictionCode.VIC or eTaldazaJurisdictionCode.SA))
            {
                invoice020.RecordType = cols[0].Trim();
                invoice020.InvoiceNumber = cols[1].Trim();
                invoice020.InvoiceDate = cols[2].Trim();
                invoice020.DueDate = cols[3].Trim();
                invoice020.RetailerName = cols[4].Trim();
                invoice020.RetailerAbn = cols[5].Trim();
                invoice020.DistributorName = cols[6].Trim();
                invoice020.DistributorAbn = cols[7].Trim();
                invoice020.GstTaxInvoiceStatus = cols[8].Trim();
                invoice020.AmountExclGst = cols[9].Trim();
                invoice020.AmountGst = cols[10].Trim();
                invoice020.AmountInclGst = cols[11].Trim();
                invoice020.FirstTransactionId = cols[12].Trim();
                invoice020.LastTransactionId = cols[13].Trim();
                invoice020.TotalTransactionCount = cols[14].Trim();
                invoice020.TotalInvoiceLineItems = cols[15].Trim();
                // With no NMI available, the composite key is left empty rather than null.
                invoice020.UniqueInvoiceNumber = string.Empty;
            }
            else
            {
                // Reached only with a null jurisdiction and a count other than 15 or 16, or with a
                // jurisdiction other than the five named above.
                throw new BraroLioTaldazaFileContentError("Invalid (021) line format");
            }

            return invoice020;
        }

        /// <summary>
        /// Extension method to convert from TALDAZA Invoice Line item charge record to application TaldazaInvoiceLineItemDto
        /// based on jurisdiction specific profile (100) model
        /// </summary>
        /// <param name="cols"></param>
        /// <param name="jurisdiction"></param>
        /// <returns>TaldazaInvoiceLineItemDtoProfileDto</returns>
        /// <exception cref="BraroLioTaldazaInvalidOperation"></exception>
        /// <exception cref="BraroLioTaldazaFileContentError"></exception>
        public static TaldazaInvoiceLineItemDtoProfileDto To100TaldazaChargeRecordProfile(this string[] cols, eTaldazaJurisdictionCode? jurisdiction)
        {
            // An empty array is rejected before cols[0] is read, which would otherwise throw
            // IndexOutOfRangeException.
            if (cols.Length == 0)
            {
                throw new BraroLioTaldazaFileContentError("Invalid invoice detail record");
            }

            TaldazaInvoiceLineItemDtoProfileDto invoiceLine = new TaldazaInvoiceLineItemDtoProfileDto();
            // The comparison is exact and ordinal with no trimming, so a type column of " 100" is
            // rejected.
            if (cols[0] != "100")
            {
                throw new BraroLioTaldazaInvalidOperation(cols[0] + " can not be profiled by the (100) Invoice line item profiler");
            }

            // Column count wins over jurisdiction: any 22-column row takes this layout, even when
            // the jurisdiction is VIC or SA. An ACT, NSW or QLD row of another length also enters
            // here, so the inner check can reject it with a jurisdiction-specific message.
            if (cols.Length == 22 || jurisdiction is eTaldazaJurisdictionCode.ACT or eTaldazaJurisdictionCode.NSW or eTaldazaJurisdictionCode.QLD)
            {
                if (cols.Length != 22)
                {
                    throw new BraroLioTaldazaInvalidOperation($"Invalid Invoice detail record (100) for jurisdiction {jurisdiction}");
                }

                invoiceLine.InvoiceNumber = cols[1].Trim();
                invoiceLine.LineIdentifier = cols[2].Trim();
                // In this layout column 3 is the old invoice number, column 6 is an adjustment
                // reason, and there is no old line identifier.
                invoiceLine.OldInvoiceNumber = cols[3].Trim();
                invoiceLine.TransactionDate = cols[4].Trim();
                invoiceLine.AdjustmentIndicator = cols[5].Trim();
                invoiceLine.AdjustmentReason = cols[6].Trim();
                invoiceLine.Nmi = cols[7].Trim();
                invoiceLine.Checksum = cols[8].Trim();
                invoiceLine.TariffCode = cols[9].Trim();
                invoiceLine.StepNumber = cols[10].Trim();
                invoiceLine.PeriodStart = cols[11].Trim();
                invoiceLine.PeriodEnd = cols[12].Trim();
                invoiceLine.TouClass = cols[13].Trim();
                invoiceLine.ReadType = cols[14].Trim();
                invoiceLine.Description = cols[15].Trim();
                invoiceLine.Quantity = cols[16].Trim();
                invoiceLine.Uom = cols[17].Trim();
                invoiceLine.Rate = cols[18].Trim();
                invoiceLine.AmountExclGst = cols[19].Trim();
                invoiceLine.GstAmount = cols[20].Trim();
                invoiceLine.GstIndicator = cols[21].Trim();
            }
            else if (cols.Length == 21 || jurisdiction is eTaldazaJurisdictionCode.SA or eTaldazaJurisdictionCode.VIC)
            {
                if (cols.Length != 21)
                {
                    throw new BraroLioTaldazaInvalidOperation($"Invalid Invoice detail record (100) for jurisdiction {jurisdiction}");
                }

                invoiceLine.InvoiceNumber = cols[1].Trim();
                invoiceLine.LineIdentifier = cols[2].Trim();
                // Column 3 is the old line identifier, and there is no adjustment reason or step
                // number, so every field from PeriodStart onward sits one column lower than in the
                // 22-column layout.
                invoiceLine.OldInvoiceLineIdentifier = cols[3].Trim();
                invoiceLine.OldInvoiceNumber = cols[4].Trim();
                invoiceLine.TransactionDate = cols[5].Trim();
                invoiceLine.AdjustmentIndicator = cols[6].Trim();
                invoiceLine.Nmi = cols[7].Trim();
                invoiceLine.Checksum = cols[8].Trim();
                invoiceLine.TariffCode = cols[9].Trim();
                invoiceLine.PeriodStart = cols[10].Trim();
                invoiceLine.PeriodEnd = cols[11].Trim();
                invoiceLine.TouClass = cols[12].Trim();
                invoiceLine.ReadType = cols[13].Trim();
                invoiceLine.Description = cols[14].Trim();
                invoiceLine.Quantity = cols[15].Trim();
                invoiceLine.Uom = cols[16].Trim();
                invoiceLine.Rate = cols[17].Trim();
                invoiceLine.AmountExclGst = cols[18].Trim();
                invoiceLine.GstAmount = cols[19].Trim();
                invoiceLine.GstIndicator = cols[20].Trim();
            }
            else
            {
                // Only a count other than 21 or 22 gets here, together with a null jurisdiction or
                // one other than ACT, NSW, QLD, SA and VIC.
                throw new BraroLioTaldazaFileContentError("Invalid line format.No of columns not matched with any jurisdiction formats");
            }
            // All fields are trimmed text; converting amounts, dates and quantities is left to the
            // caller.
            return invoiceLine;
        }

        /// <summary>
        /// Extension method to convert from TALDAZA Invoice Line item MDP charge record to application TaldazaInvoiceLineItemDto
        /// based on jurisdiction specific profile (541) model
        /// </summary>
        /// <param name="cols"></param>
        /// <param name="jurisdiction"></param>
        /// <returns>TaldazaMdpInvoiceLineItemDtoProfileDto</returns>
        /// <exception cref="BraroLioTaldazaInvalidOperation"></exception>
        /// <exception cref="BraroLioTaldazaFileContentError"></exception>
        public static TaldazaMdpInvoiceLineItemDtoProfileDto To541TaldazaMdpChargeRecordProfile(this string[] cols, eTaldazaJurisdictionCode? jurisdiction)
        {
            // Empty rows are rejected before column 0 is indexed.
            if (cols.Length == 0)
            {
                throw new BraroLioTaldazaFileContentError("Invalid invoice detail record");
            }

            TaldazaMdpInvoiceLineItemDtoProfileDto invoiceLine = new TaldazaMdpInvoiceLineItemDtoProfileDto();
            // As in the 100 profiler, the record type must match exactly before any layout is
            // chosen.
            if (cols[0] != "541")
            {
                throw new BraroLioTaldazaInvalidOperation(cols[0] + " can not be profiled by the (541) Invoice line item profiler");
            }

            // There is a single layout. Any 25-column row is accepted, whatever the jurisdiction,
            // including VIC or SA. An ACT, NSW or QLD row of another length enters the branch and
            // fails the inner check. A VIC, SA or null-jurisdiction row of another length reaches
            // the else branch.
            if (cols.Length == 25 || jurisdiction is eTaldazaJurisdictionCode.ACT or eTaldazaJurisdictionCode.NSW or eTaldazaJurisdictionCode.QLD)
            {
                if (cols.Length != 25)
                {
                    throw new BraroLioTaldazaInvalidOperation($"Invalid Invoice detail record (541) for jurisdiction {jurisdiction}");
                }

                invoiceLine.InvoiceNumber = cols[1].Trim();
                invoiceLine.LineIdentifier = cols[2].Trim();
                invoiceLine.OldInvoiceNumber = cols[3].Trim();
                invoiceLine.TransactionDate = cols[4].Trim();
                invoiceLine.AdjustmentIndicator = cols[5].Trim();
                // Columns 6, 11, 13, 14 and 15 are not copied into the profile; only the listed
                // positions are read.
                invoiceLine.Nmi = cols[7].Trim();
                invoiceLine.Checksum = cols[8].Trim();
                invoiceLine.MeterSerialNumber = cols[9].Trim();
                invoiceLine.TariffCode = cols[10].Trim();
                invoiceLine.ReadType = cols[12].Trim();
                invoiceLine.PeriodStart = cols[16].Trim();
                invoiceLine.PeriodEnd = cols[17].Trim();
                invoiceLine.Description = cols[18].Trim();
                invoiceLine.Quantity = cols[19].Trim();
                invoiceLine.Uom = cols[20].Trim();
                invoiceLine.Rate = cols[21].Trim();
                invoiceLine.AmountExclGst = cols[22].Trim();
                invoiceLine.GstAmount = cols[23].Trim();
                invoiceLine.GstIndicator = cols[24].Trim();
            }
            else
            {
                // Also reached by a 25-column-less row whose jurisdiction is null or anything but
                // ACT, NSW or QLD.
                throw new BraroLioTaldazaFileContentError("Invalid line format.No of columns not matched with any jurisdiction formats");
            }
            return invoiceLine;
        }

        /// <summary>
        /// Extension method to convert from TALDAZA Invoice Line item event charge record to application TaldazaInvoiceLineItemDto
        /// based on jurisdiction specific profile (200) model
        /// </summary>
        /// <param name="cols"></param>
        /// <param name="jurisdiction"></param>
        /// <returns>TaldazaInvoiceLineItemDtoProfileDto</returns>
        /// <exception cref="BraroLioTaldazaFileContentError"></exception>
        public static TaldazaInvoiceLineItemDtoProfileDto To200TaldazaEventChargeProfile(this string[] cols, eTaldazaJurisdictionCode? jurisdiction)
        {
            // The jurisdiction is tested first: only null, ACT, NSW or QLD pass. Any other value
            // throws BraroLioTaldazaInvalidOperation before the row is examined, even for an empty
            // array.
            if(jurisdiction is { } && jurisdiction  is not eTaldazaJurisdictionCode.ACT and not eTaldazaJurisdictionCode.NSW and not eTaldazaJurisdictionCode.QLD)
            {
                throw new BraroLioTaldazaInvalidOperation($"Event charge record is not supported for the selected jurisdiction {jurisdiction}");
            }

            if (cols.Length == 0)
            {
                throw new BraroLioTaldazaFileContentError("Invalid invoice detail record (200)");
            }

            TaldazaInvoiceLineItemDtoProfileDto invoiceLine = new TaldazaInvoiceLineItemDtoProfileDto();
            if (cols[0] != "200")
            {
                throw new BraroLioTaldazaInvalidOperation(cols[0] + " can not be profiled by the (200) Invoice line item profiler");
            }

            // Unlike the 100, 541 and 900 profilers, only one fixed length is accepted, whatever
            // the jurisdiction.
            if (cols.Length != 20)
            {
                throw new BraroLioTaldazaFileContentError("Invalid TALDAZA Event charge record");
            }

            // Values are copied without Trim, so any padding around a column stays in the profile.
            invoiceLine.InvoiceNumber = cols[1];
            invoiceLine.LineIdentifier = cols[2];
            invoiceLine.OldInvoiceNumber = cols[3];
            invoiceLine.TransactionDate = cols[4];
            invoiceLine.AdjustmentIndicator = cols[5];
            invoiceLine.AdjustmentReason = cols[6];
            invoiceLine.Nmi = cols[7];
            invoiceLine.Checksum = cols[8];
            // Columns 9 to 13 carry the service order references, the rate code, the description
            // and the charge date, in place of the tariff and period columns of a 100 row.
            invoiceLine.NetworkServiceOrderRef = cols[9];
            invoiceLine.RetailerServiceOrderRef = cols[10];
            invoiceLine.NetworkRateCode = cols[11];
            invoiceLine.Description = cols[12];
            invoiceLine.ChargeDate = cols[13];
            invoiceLine.Quantity = cols[14];
            invoiceLine.Uom = cols[15];
            invoiceLine.Rate = cols[16];
            invoiceLine.AmountExclGst = cols[17];
            invoiceLine.GstAmount = cols[18];
            invoiceLine.GstIndicator = cols[19];
            return invoiceLine;
        }

        /// <summary>
        /// Extension method to convert from TALDAZA Invoice Line item GSL charge record to application TaldazaInvoiceLineItemDto
        /// based on jurisdiction specific profile (400) model
        /// </summary>
        /// <param name="cols"></param>
        /// <returns>TaldazaInvoiceLineItemDtoProfileDto</returns>
        /// <exception cref="BraroLioTaldazaFileContentError"></exception>
        /// <exception cref="BraroLioTaldazaInvalidOperation"></exception>
        public static TaldazaInvoiceLineItemDtoProfileDto To400TaldazaGslChargeProfile(this string[] cols, eTaldazaJurisdictionCode? jurisdiction)
        {
            // Only a null, VIC or SA jurisdiction passes. The column count is tested before the
            // record type, so a 10-column row of any type fails as a content error, not as a wrong
            // record type.
            if (jurisdiction is { } && jurisdiction is not eTaldazaJurisdictionCode.VIC and not eTaldazaJurisdictionCode.SA)
            {
                throw new BraroLioTaldazaInvalidOperation($"Event charge record is not supported for the selected jurisdiction {jurisdiction}");
            }

            if (cols.Length == 0)
            {
                throw new BraroLioTaldazaFileContentError("Invalid GSL record (400)");
            }

            if (cols.Length != 17)
            {
                throw new BraroLioTaldazaFileContentError("Invalid GSL charge record");
            }

            TaldazaInvoiceLineItemDtoProfileDto invoiceLine = new TaldazaInvoiceLineItemDtoProfileDto();
            if (cols[0] != "400")
            {
                throw new BraroLioTaldazaInvalidOperation(cols[0] + " can not be profiled by the (400) GSL item profiler");
            }

            // Columns 0 to 13 match the 600 layout; there are no quantity, unit or rate columns,
            // so the amounts follow ChargeDate directly at columns 14 to 16.
            invoiceLine.InvoiceNumber = cols[1];
            invoiceLine.LineIdentifier = cols[2];
            invoiceLine.OldInvoiceLineIdentifier = cols[3];
            invoiceLine.OldInvoiceNumber = cols[4];
            invoiceLine.TransactionDate = cols[5];
            invoiceLine.AdjustmentIndicator = cols[6];
            invoiceLine.Nmi = cols[7];
            invoiceLine.Checksum = cols[8];
            invoiceLine.NetworkServiceOrderRef = cols[9];
            invoiceLine.RetailerServiceOrderRef = cols[10];
            invoiceLine.NetworkRateCode = cols[11];
            invoiceLine.Description = cols[12];
            invoiceLine.ChargeDate = cols[13];
            invoiceLine.AmountExclGst = cols[14];
            invoiceLine.GstAmount = cols[15];
            invoiceLine.GstIndicator = cols[16];
            // As with the 200 profiler, fields are returned untrimmed.
            return invoiceLine;
        }

        /// <summary>
        /// Extension method to convert from TALDAZA Invoice Line item Prescribe Service charge record to application TaldazaInvoiceLineItemDto
        /// based on jurisdiction specific profile (600) model
        /// </summary>
        /// <param name="cols"></param>
        /// <returns>TaldazaInvoiceLineItemDtoProfileDto</returns>
        /// <exception cref="BraroLioTaldazaFileContentError"></exception>
        /// <exception cref="BraroLioTaldazaInvalidOperation"></exception>
        public static TaldazaInvoiceLineItemDtoProfileDto To600PrescribeServiceChargeProfile(this string[] cols, eTaldazaJurisdictionCode? jurisdiction)
        {
            // Uses the same null, VIC or SA jurisdiction rule and the same check order as the 400
            // profiler; only a 21-column row reaches the record-type test.
            if (jurisdiction is { } && jurisdiction is not eTaldazaJurisdictionCode.VIC and not eTaldazaJurisdictionCode.SA)
            {
                throw new BraroLioTaldazaInvalidOperation($"Event charge record is not supported for the selected jurisdiction {jurisdiction}");
            }

            if (cols.Length == 0)
            {
                throw new BraroLioTaldazaFileContentError("Invalid 'Service Charge record' record (600)");
            }

            if (cols.Length != 21)
            {
                throw new BraroLioTaldazaFileContentError("Invalid 'Service Charge record' record");
            }

            TaldazaInvoiceLineItemDtoProfileDto invoiceLine = new TaldazaInvoiceLineItemDtoProfileDto();
            if (cols[0] != "600")
            {
                throw new BraroLioTaldazaInvalidOperation(cols[0] + " can not be profiled by the (600) 'Service Charge record' item profiler");
            }

            invoiceLine.InvoiceNumber = cols[1];
            invoiceLine.LineIdentifier = cols[2];
            invoiceLine.OldInvoiceLineIdentifier = cols[3];
            invoiceLine.OldInvoiceNumber = cols[4];
            invoiceLine.TransactionDate = cols[5];
            invoiceLine.AdjustmentIndicator = cols[6];
            invoiceLine.Nmi = cols[7];
            invoiceLine.Checksum = cols[8];
            invoiceLine.NetworkServiceOrderRef = cols[9];
            invoiceLine.RetailerServiceOrderRef = cols[10];
            invoiceLine.NetworkRateCode = cols[11];
            invoiceLine.Description = cols[12];
            invoiceLine.ChargeDate = cols[13];
            // Columns 14 and 15 are specific to this record. A quantity and a rate are present but
            // there is no unit column, so the amounts sit at columns 18 to 20.
            invoiceLine.AfterHoursInd = cols[14];
            invoiceLine.CompletionCode = cols[15];
            invoiceLine.Quantity = cols[16];
            invoiceLine.Rate = cols[17];
            invoiceLine.AmountExclGst = cols[18];
            invoiceLine.GstAmount = cols[19];
            invoiceLine.GstIndicator = cols[20];
            return invoiceLine;
        }

        /// <summary>
        /// Extension method to convert from TALDAZA Invoice Line item Interest charge record to application TaldazaInvoiceLineItemDto
        /// based on jurisdiction specific profile (900) model
        /// </summary>
        /// <param name="cols"></param>
        /// <param name="jurisdiction"></param>
        /// <returns>TaldazaInvoiceLineItemDtoProfileDto</returns>
        /// <exception cref="BraroLioTaldazaInvalidOperation"></exception>
        /// <exception cref="BraroLioTaldazaFileContentError"></exception>
        public static TaldazaInvoiceLineItemDtoProfileDto To900InterestChargeProfile(this string[] cols, eTaldazaJurisdictionCode? jurisdiction)
        {
            // An empty row throws BraroLioTaldazaInvalidOperation here, where the other profilers
            // use BraroLioTaldazaFileContentError.
            if (cols.Length == 0)
            {
                throw new BraroLioTaldazaInvalidOperation("Invalid Interest detail record (900)");
            }

            TaldazaInvoiceLineItemDtoProfileDto invoiceLine = new TaldazaInvoiceLineItemDtoProfileDto();
            if (cols[0] != "900")
            {
                throw new BraroLioTaldazaInvalidOperation(cols[0] + " can not be profiled by the (900) Interest line item profiler");
            }

            // && binds tighter than ||, so this reads as (16 columns and no jurisdiction) or VIC
            // or SA. A 17-column VIC row therefore enters here and fails the inner check, while
            // with no jurisdiction the count alone decides the layout.
            if (cols.Length == 16 && jurisdiction is null || (jurisdiction is eTaldazaJurisdictionCode.VIC or eTaldazaJurisdictionCode.SA))
            {
                if (cols.Length != 16)
                {
                    throw new BraroLioTaldazaInvalidOperation($"Invalid Interest detail record (900) for jurisdiction {jurisdiction}");
                }

                // The VIC and SA layout includes an old line identifier at column 3 and no overdue
                // invoice number, which gives 16 columns.
                invoiceLine.InvoiceNumber = cols[1];
                invoiceLine.LineIdentifier = cols[2];
                invoiceLine.OldInvoiceLineIdentifier = cols[3];
                invoiceLine.OldInvoiceNumber = cols[4];
                invoiceLine.TransactionDate = cols[5];
                invoiceLine.AdjustmentIndicator = cols[6];
                invoiceLine.Nmi = cols[7];
                invoiceLine.Checksum = cols[8];
                invoiceLine.OverdueInvoiceDate = cols[9];
                invoiceLine.PrincipalAmount = cols[10];
                invoiceLine.PeriodStart = cols[11];
                invoiceLine.PeriodEnd = cols[12];
                invoiceLine.AmountExclGst = cols[13];
                invoiceLine.GstAmount = cols[14];
                invoiceLine.GstIndicator = cols[15];
            }
            else if (cols.Length == 17 && jurisdiction is null || (jurisdiction is eTaldazaJurisdictionCode.ACT or eTaldazaJurisdictionCode.NSW or eTaldazaJurisdictionCode.QLD))
            {
                if (cols.Length != 17)
                {
                    throw new BraroLioTaldazaInvalidOperation($"Invalid Interest detail record (900) for jurisdiction {jurisdiction}");
                }

                invoiceLine.InvoiceNumber = cols[1];
                invoiceLine.LineIdentifier = cols[2];
                invoiceLine.OldInvoiceNumber = cols[3];
                invoiceLine.TransactionDate = cols[4];
                invoiceLine.AdjustmentIndicator = cols[5];
                invoiceLine.AdjustmentReason = cols[6];
                invoiceLine.Nmi = cols[7];
                invoiceLine.Checksum = cols[8];
                invoiceLine.OverdueInvoiceNumber = cols[9];
                invoiceLine.OverdueInvoiceDate = cols[10];
                invoiceLine.PrincipalAmount = cols[11];
                invoiceLine.PeriodStart = cols[12];
                invoiceLine.PeriodEnd = cols[13];
                invoiceLine.AmountExclGst = cols[14];
                invoiceLine.GstAmount = cols[15];
                invoiceLine.GstIndicator = cols[16];
            }
            else
            {
                // Reached only with a null jurisdiction, or one outside the five named, and a
                // count other than 16 or 17.
                throw new BraroLioTaldazaFileContentError("Invalid (900) Line format.");
            }
            return invoiceLine;
        }

        /// <summary>
        /// Extension method to convert from TALDAZA Dispute Advice file record to application specific Dispute Advice Detail (914) TALDAZA profile model
        /// </summary>
        /// <param name="cols"></param>
        /// <returns>TaldazaDisputeAdviceDetailProfileDto</returns>
        public static TaldazaDisputeAdviceDetailProfileDto To914DisputeStatusAdviceProfile(this string[] cols)
        {
            // No jurisdiction applies and the column count is never checked. After the type test,
            // a row shorter than seven columns throws IndexOutOfRangeException at the first
            // missing index, and any columns past index 6 are ignored.
            if(cols.Length == 0)
            {
                throw new BraroLioTaldazaInvalidOperation("Invalid Dispute Advice detail record (914)");
            }
            TaldazaDisputeAdviceDetailProfileDto profile = new TaldazaDisputeAdviceDetailProfileDto();

            if (cols[0] != "914")
            {
                throw new BraroLioTaldazaInvalidOperation(cols[0] + " can not be profiled by the (914) Dispute Advice profiler");
            }

            // At this point RecordType is always "914". The status code stays as raw text from
            // column 5, and Comments is read from the column after it.
            profile.RecordType = cols[0];
            profile.InvoiceNumber = cols[1];
            profile.InvoiceLineItemIdentifier = cols[2];
            profile.Nmi = cols[3];
            profile.NmiChecksum = cols[4];
            profile.NewDisputeStatusCode = cols[5];
            profile.Comments = cols[6];

            return profile;
        }
    }
}
