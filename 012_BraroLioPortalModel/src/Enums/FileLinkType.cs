using System;

namespace BraroLio.Portal.Model.Enums;

/// <summary>
/// Flags: each member is a bit; AccountDocument combines Primary and Attachments to equal 10.
/// </summary>
[Flags]
public enum FileLinkType
{
    Unknown = 1,
    Primary = 2,
    EdiFiles = 4,
    Attachments = 8,
    AccountDocument = 2 | 8,
    Pdf = 16,

    // Names the callers use for the members above.
    None = 0,
    Edi = EdiFiles,
}
