/*
 * Statement instance that downloads as a stream and exposes its invoices and attachments as
 * collections.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IStatementInstance : IEntityInstance< StatementDataDto, StatementUpdateDto>
    {
        /// <summary>
        /// Downloads the Statement.
        /// </summary>
        /// <returns></returns>
        Task<Stream> DownloadAsync();

        IInvoice Invoices { get; }
        IAttachment Attachments { get; }
    }
}
