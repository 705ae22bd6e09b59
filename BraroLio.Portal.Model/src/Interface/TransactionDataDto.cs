/*
 * Transaction DTOs. TransactionItemDto is the populated row: type, reference, amounts, dates, an
 * optional note and a status. The download request pairs each transaction number with its
 * AccountFinanceType and adds a link type. The response returns a file-request id and an estimated
 * time in seconds instead of file content. The update validator declares no rules.
 */
using FluentValidation;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class TransactionDataDto
{
}

public class TransactionItemDto
{
    public int Id { get; set; }
    public AccountFinanceType Type { get; set; }
    public string TransactionRef { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    /// <summary>
    /// Amount is nullable but Outstanding is not, so a row can have no amount while still reporting
    /// an outstanding value, zero by default.
    /// </summary>
    public decimal? Amount { get; set; }
    public decimal Outstanding { get; set; }
    public DateTime? DueDate { get; set; }
    /// <summary>
    /// Nullable, so a transaction can have no note attached.
    /// </summary>
    public NoteTransactionDto? Note { get; set; }
    public FinancialStatuses Status { get; set; }
}

public class TransactionUpdateDto
{
}
public class TransactionUpdateDtoValidator : AbstractValidator<TransactionUpdateDto>
{
    public TransactionUpdateDtoValidator()
    {
        
    }
}
public class TransactionQueryDto : QueryRequest
{
}
public class TransactionRequestDownloadDto : FileDownloadRequestBase
{
    public List<TransactionDownloadRequestItemDto> Items { get; set; } = new();
    public FileLinkType DownloadType { get; set; }

}
/// <summary>
/// A transaction is identified by its number together with its type, so the same number under two
/// types refers to two items.
/// </summary>
public class TransactionDownloadRequestItemDto
{
    public string TransactionNumber { get; set; } = string.Empty;
    public AccountFinanceType TransactionType { get; set; }
}

/// <summary>
/// Carries a FileRequestId and an estimate in seconds instead of the file, so the caller must come
/// back with the id to get the result.
/// </summary>
public class TransactionResponseDownloadDto
{
    public int FileRequestId { get; set; }
    public int EstimatedTimeInSeconds { get; set; }


}
