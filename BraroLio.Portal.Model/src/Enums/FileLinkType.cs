using System;

namespace BraroLio.Portal.Model.Enums;

/// <summary>
/// Flags: each member is a bit; AccountDocument combines Primary and Attachments to equal 10.
/// </summary>
[Flags]
public enum FileLinkType
{
    Unknown = 1,
    // Flags print the last declared name of a value, so an alias stands before its member.
    Download = Primary,
    Primary = 2,
    EdiFiles = 4,
    Attachments = 8,
    AccountDocument = 2 | 8,
    Pdf = 16,
    DetailedInvoicePdf = 32,
    AccountPDF = StatementPdf,
    StatementPdf = 64,
    ASRPDF = 128,

    // Names the callers use for the members above.
    None = 0,
    Edi = EdiFiles,
}
