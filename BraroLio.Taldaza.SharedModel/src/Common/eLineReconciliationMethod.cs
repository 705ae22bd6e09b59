using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Common;

/// <summary>
/// Line reconciliation methods under their line names; each is the eReconciliationMethod it stands for.
/// </summary>
public static class eLineReconciliationMethod
{
    public const eReconciliationMethod NEW = eReconciliationMethod.None;
}
