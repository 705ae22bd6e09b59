using System.Linq;
using FluentValidation;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Request sent by a client to list statements. Data can only be filtered for a session org.
    /// <summary>
    public class PaymentQueryDto : QueryRequest
    {
        /// <summary>
        /// Amount to search on.
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Account number.
        /// </summary>
        public string AccountNumber { get; set; } = string.Empty;

        /// <summary>
        /// Query statements from this date.
        /// </summary>
        public string FromDate { get; set; } = string.Empty;
        /// <summary>
        /// Query statements to this date.
        /// </summary>
        public string ToDate { get; set; } = string.Empty;

        /// <summary>
        /// A unique reference of that statement mapped to the account manager system.
        /// This is where the customer has a direct debit account.
        /// </summary>
        public string PaymentRef { get; set; } = string.Empty;

        /// <summary>
        /// Payment name
        /// </summary>
        public string PaymentName { get; set; } = string.Empty;
    }
}
