using System;
using System.Linq;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// A summary of a statement information.
    /// </summary>
    public class PaymentItemDto
    {
        /// <summary>
        /// The statement date.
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
        /// The status of the payment
        /// </summary>
        public FinancialStatuses Status { get; set; }
    }
}
