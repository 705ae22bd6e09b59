namespace BraroLio.Settlements.Model.Enums
{
    /// <summary>
    /// Same names and numbers as CaseProcessingStatus in BraroLio.Settlements.Model, but without
    /// ProcessingNotRequired (200).
    /// </summary>
    public enum CaseProcessingStatus
    {
        New = 0,
        PreProcessed = 5,
        Processing = 10,
        Processed = 100,
        Exported = 150,
        Error = 255,
    }
}
