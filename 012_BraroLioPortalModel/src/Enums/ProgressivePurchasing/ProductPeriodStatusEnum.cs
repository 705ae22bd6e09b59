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
        Pending
    }
}
