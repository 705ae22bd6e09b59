namespace BraroLio.Portal.Model.Enums.ProgressivePurchasing
{
    /// <summary>
    /// Active is the default zero value.
    /// </summary>
    public enum ProductPeriodStatusEnum
    {
        Active = default,
        Draft,
        Expired,
        Inactive,
        Pending,

        // Names the callers use for the members above (before, within and after trading dates).
        Open = Active,
        NotStarted = Pending,
        Closed = Expired
    }
}
