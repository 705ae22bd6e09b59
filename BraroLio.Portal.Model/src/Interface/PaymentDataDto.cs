using System;
using System.Collections.Generic;
using System.Linq;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// An add or update request to create or update
    /// a statement. Only available to member org users.
    /// </summary>
    public class PaymentDataDto
    {
        /// <summary>
        /// The payment date.
        /// </summary>
        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// The total amount (sincluding tax);
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// The outstanding amount or balance.
        /// </summary>
        public decimal? OutstandingAmount { get; set; }

        /// <summary>
        /// A clear description of the payment.
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// The user account number this transaction is from or for.
        /// </summary>
        public string AccountNumber { get; set; } = string.Empty;

        /// <summary>
        /// The organisation code.
        /// </summary>
        public string OrgCode { get; set; } = string.Empty;

        /// <summary>
        /// A unique reference of that statement mapped to the account manager system.
        /// </summary>
        public string PaymentRef { get; set; } = string.Empty;

        /// <summary>
        /// A short name for the direct debit in the case of direct debits or the bank account number
        /// where a bank account payment was sent from;
        /// </summary>
        public string PaymentName { get; set; } = String.Empty;

        /// <summary>
        /// An optional file associated with the  statement
        /// </summary>
        public List<PortalFileLinkItemDto> Files { get; set; } = new List<PortalFileLinkItemDto>();

    }
}
