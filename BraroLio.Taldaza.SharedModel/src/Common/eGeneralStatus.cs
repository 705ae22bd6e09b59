namespace BraroLio.Taldaza.SharedModel.Common;

/// <summary>
/// Record status shared by the TALDAZA tables; Deleted has the number of the dispute and
/// remittance Cancelled states, against which it is compared.
/// </summary>
public enum eGeneralStatus
{
    Deleted = 999,
}
