namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Transactions, with a download that uses the same query as the list.
    /// </summary>
    public interface ITransaction : IEntity<ITransactionInstance, TransactionDataDto, TransactionUpdateDto, TransactionQueryDto,TransactionItemDto>
    { 
        /// <summary>
        /// Downloads the transaction records aligned with searching query.
        /// </summary>
        /// <param name="request">The request for downloading transaction records.</param>
        /// <returns>TransactionResponseDownloadDto.</returns>
        Task<TransactionResponseDownloadDto> DownloadAsync(TransactionRequestDownloadDto request);
    }

    /// <summary>
    /// The update type here is the item DTO, unlike most instances.
    /// </summary>
    public interface ITransactionInstance : IEntityInstance<TransactionDataDto, TransactionItemDto>
    {
        public IAccount Accounts { get; }

        public IMeterData MeterData { get; }
    }
}
