using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Models
{
    /// <summary>
    /// Defines the feature control message
    /// </summary>
    public class ControlMessage
    {
        /// <summary>
        /// Product period control status.
        /// </summary>
        public ControlMessageStatus Status { get; set; }

        /// <summary>
        /// Product period control message
        /// </summary>
        public string Message { get; set; } = string.Empty;
    }
}
