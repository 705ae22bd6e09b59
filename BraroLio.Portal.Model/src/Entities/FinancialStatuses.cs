namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// Voided is set apart at 255, so it is not the value after Removed.
/// </summary>
public enum FinancialStatuses : int
{
    Draft = 0,
    Posted = 1,
    // Names the screens filter by: a posted document is the open / active one.
    Open = Posted,
    Active = Posted,
    Removed = 2,
    Voided = 255
}
