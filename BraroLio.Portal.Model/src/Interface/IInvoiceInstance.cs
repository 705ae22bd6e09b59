namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// One invoice: its document, its line items and its diagram.
    /// </summary>
    public interface IInvoiceInstance : IEntityInstance<InvoiceDataDto, InvoiceUpdateDto>
    {
        /// <summary>
        /// Download Invoice
        /// </summary>
        /// <returns></returns>
        Task<Stream> DownloadAsync();
        /// <summary>
        /// Download InvoiceLineItems
        /// </summary>
        /// <returns></returns>
        Task<List<InvoiceLineItemDto>> GetInvoiceLineItemsAsync();

        /// <summary>
        /// Get Invoice Related Diagram.
        /// </summary>
        /// <returns></returns>
        Task<InvoiceRelatedDiagramDto> GetInvoiceRelatedDiagramAsync();
    }
}
