/*
 * Dispute detail states rising from NEW to CLOSED, plus mixed-case aliases that share values, such
 * as New and NEW at 101, so ToString on an aliased value may give either name.
 */
namespace BraroLio.Taldaza.SharedModel.Enums ;

public enum eDisputeDetailStatus
{
    NEW = 101,
    PROCESSING = 105,
    FILE_CREATED = 110,
    SENDING = 201,
    SENT = 301,
    ACK = 401,
    NACK = 501,
    OPEN = 601,
    APPROVED = 701,
    REJECTED = 801,
    CLOSED = 901,
    CANCELLED = 999,
    ERROR = 9999,
    New = NEW,
    Raised = SENT,
    Approved = APPROVED,
    Rejected = REJECTED,
    Cancelled = CANCELLED,
    /// <summary>
    /// At 950 this state sorts between CLOSED (901) and CANCELLED (999).
    /// </summary>
    DerivativeInvoiceExists = 950,
}
