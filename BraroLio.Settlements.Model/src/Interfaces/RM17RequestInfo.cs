/*
 * Holds positional request data for an RM17 load, plus a settable NotFound flag that can change
 * after the record is constructed.
 */
namespace BraroLio.Settlements.Model.Interfaces
{
    public record RM17RequestInfo(
        RM17Request Request,
        bool Rm17Required,
        DateTime? Rm17Issued,
        string RM17TransactionId,
        DateTime? Rm17Processed)
    {
        public bool NotFound { get; set; }
    }
}
