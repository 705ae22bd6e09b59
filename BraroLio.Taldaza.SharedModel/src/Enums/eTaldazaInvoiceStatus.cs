/*
 * Invoice states 0 to 11; Unmatched shares 0 with New, so ToString on 0 may give either name.
 */
namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eTaldazaInvoiceStatus
{
    New = 0,
    Ack = 1,
    Nack = 2,
    Dispute = 3,
    RemittanceCreated = 4,
    Paid = 5,
    Closed = 6,
    Error = 7,
    Cancelled = 8,
    Duplicate = 9,
    PartiallyPaid = 10,
    PartiallyRemitted = 11,
    Unmatched = New,
}
