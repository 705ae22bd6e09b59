namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Invoice collection with a history query over a date range.
    /// </summary>
    public interface IInvoice : IEntity<IInvoiceInstance, InvoiceDataDto, InvoiceUpdateDto, InvoiceQueryDto, InvoiceItemDto>
    {   
        /// <summary>
        /// Get Invoice History.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns>List of type InvoiceHistoryDto</returns>
        Task<List<InvoiceHistoryDto>> GetInvoiceHistoryAsync(DateOnly startDate, DateOnly endDate);
    }
}
