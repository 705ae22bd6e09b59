/*
 * Result of one export for an organisation. Error and Success set the outcome and return the same
 * instance for chaining. ToExportDetail turns the result into an ExportDetail entity. Errors
 * gathers messages, and ErrorMessage exposes them as one string.
 */
using BraroLio.Settlements.Model.Entities;

namespace BraroLio.Settlements.Model;

public class ExportResultModel
{
    public string Org { get; set; } = string.Empty;
    public string Container { get; set; } = string.Empty;
    public string FullFilePath { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string FileUrl { get; set; } = string.Empty;
    public List<string> Errors { get; set; } = [];
    /// <summary>
    /// Only this constructor sets Container, copying it from org. The other two leave Container
    /// empty.
    /// </summary>
    public ExportResultModel(string org)
    {
        Org = org;
        Container = org;
    }
    /// <summary>
    /// Keeps the caller's list as Errors, so later Error calls add to that same list.
    /// </summary>
    public ExportResultModel(string org, bool isSuccess, List<string> errors)
    {
        Org = org;
        IsSuccess = isSuccess;
        Errors = errors;
    }

    public ExportResultModel(string org, bool isSuccess)
    {
        Org = org;
        IsSuccess = isSuccess;
        Errors = new List<string>();
    }

    public bool IsSuccess { get; set; }
    public string ErrorMessage
    {
        get
        {
            // Joins all messages with ", "; ["a", "b"] becomes "a, b". It is empty when Errors is
            // null or has no items.
            if (Errors != null && Errors.Count() > 0)
                return string.Join(", ", Errors);
            else
                return string.Empty;
        }
    }

    public int MaxRows { get; set; }
    public int RowCount { get; set; }
    public int ExportedRowCount { get; set; }

    public DateTime? LastExportedTimestamp { get; set; }
    public DateTime? CeilingTimestamp { get; set; }

    /// <summary>
    /// Marks the result failed and appends the message, so repeated calls keep every message in
    /// order.
    /// </summary>
    public ExportResultModel Error(string errorMessage)
    {
        IsSuccess = false;
        Errors.Add(errorMessage);
        return this;
    }

    /// <summary>
    /// Sets success and the file details but leaves Errors untouched, so earlier messages still
    /// reach ErrorMessage and the detail's Notes.
    /// </summary>
    public ExportResultModel Success(string filePath, string fileName, int rowcount)
    {
        IsSuccess = true;
        RowCount = rowcount;
        FullFilePath = filePath;
        FileName = fileName;
        return this;
    }

    /// <summary>
    /// A null caseId or participantId becomes 0. LastExported is stamped with the UTC time of this
    /// call.
    /// </summary>
    public ExportDetail ToExportDetail(string exportName, int? caseId, int? participantId)
    {
        return new ExportDetail()
        {
            ExportName = exportName,
            CaseId = caseId.GetValueOrDefault(),
            FileName = FileName,
            FileLocation = FullFilePath,
            FileUrl = $"{Container}/{FullFilePath}/{FileName}",
            Container = Container,
            LastExported = DateTime.UtcNow,
            Notes = ErrorMessage,
            OrgCode = Org,
            ParticipantId = participantId.GetValueOrDefault()
        };
    }
}
