using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.ExternalOrgs
{
    /// <summary>
    /// External cis Bank Transaction
    /// </summary>
    public class ExternalCisBankTransactionDto
    {
        /// <summary>
        /// Internal Account number
        /// </summary>
        public string AccountNumber { get; set; } = string.Empty;

        /// <summary>
        /// Internal Account Id
        /// </summary>
        public int AccountId { get; set; }

        /// <summary>
        /// Internal Id. (Transaction Id)
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The transaction Type
        /// </summary>
        public CisBankTransactionTypes TransactionType { get; set; }

        /// <summary>
        /// Effective date of the transaction
        /// </summary>
        public DateTime EffectiveDate { get; set; }

        /// <summary>
        /// Internal PaymentId when the TransactionType is iBankTransactionTypes.Payment
        /// </summary>
        public int? PaymentId { get; set; }

        /// <summary>
        /// Internal InvoiceId when the TransactionType is iBankTransactionTypes.InvoiceItem
        /// </summary>
        public int? InvoiceId { get; set; }

        /// <summary>
        /// Internal Key for the Payment when the TransactionType is <see cref="CisBankTransactionTypes.Payment "/>.
        /// </summary>
        public string? PaymentKey { get; set; }

        /// <summary>
        /// Internal Key for the Invoice when the TransactionType is <see cref="CisBankTransactionTypes.InvoiceItem "/>.
        /// </summary>
        public string? InvoiceKey { get; set; }

        /// <summary>
        /// Amount of the transaction
        /// </summary>
        public decimal Amt { get; set; }

        /// <summary>
        /// The new account balance after this transaction.
        /// </summary>
        public decimal NewBalance { get; set; }

        /// <summary>
        /// created date time
        /// </summary>
        public DateTime CreatedUtc { get; set; }

        /// <summary>
        /// Internal Key based on the data. 
        /// </summary>
        public string Key { get { return $"{TransactionType}-{PaymentKey}{InvoiceKey}"; } }
    }
}
