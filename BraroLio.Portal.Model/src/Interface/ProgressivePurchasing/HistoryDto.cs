/*
 * Shapes history output: HistoryDto holds one timestamped event with its type, user and message,
 * and ValueChanged holds a property's name and its before and after values as strings.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class HistoryDto
    {
        public DateTime TimeUtc { get; set; }   
        public string? Type { get; set; }
        public string? User { get; set; }
        public string? Messsage { get; set; }
    }

    public class ValueChanged
    {
        public string? PropertyName { get; set; }
        public string? OriginalValue { get; set; }
        public string? CurrentValue { get; set; }
    }
}
