/*
 * Account document categories; only LetterOfAuthority carries a Description attribute for display.
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums;

public enum AccountDocumentType
{
    Remittance = 0,
    Alteration = 1,

    [Description("Letter of Authority")]
    LetterOfAuthority = 2,
    Other = 3,
}
