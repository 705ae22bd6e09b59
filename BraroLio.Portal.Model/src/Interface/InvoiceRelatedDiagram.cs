/*
 * Carries an invoice number and account together with the statements and payments linked to it.
 * Each statement records its parent account, and each payment records its source payment name and
 * account number. Both lists start empty.
 */
namespace BraroLio.Portal.Model.Interface
{
    public class InvoiceRelatedDiagramDto
    {
        public string InvoiceNumber { get; set; } = string.Empty;
        public string AccountNumber { get; set; } = string.Empty;
        public List<InvoiceStatementDiagramDto> Statements { get; set; } = new();
        public List<InvoicePaymentDiagramDto> Payments { get; set; } = new();
    }

    public class InvoicePaymentDiagramDto
    {
        public string PaymentNumber { get; set; } = string.Empty;
        public string SourcePaymentName { get; set; } = string.Empty;
        public string SourcePaymentAccountNumber { get; set; } = string.Empty;
    }

    public class InvoiceStatementDiagramDto
    {
        public string StatementNumber { get; set; } = string.Empty;
        public string ParentAccountNumber { get; set; } = string.Empty;
    }
}
