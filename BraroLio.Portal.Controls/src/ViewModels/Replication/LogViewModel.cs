/*
 * Display form of a replication log entry. An explicit cast from ReplicationLogDataItemDto copies
 * each field across, and Colour() maps the log level to a colour name.
 */
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.ViewModels.Replication;

public class LogViewModel
{
    public int Id { get; set; }
    public DateTime LogTime { get; set; }
    public LogLevel LogLevel { get; set; }
    public string Message { get; set; } = string.Empty;
    public string Exception { get; set; } = string.Empty;

    public string Colour()
    {
         // Critical shares red with Error; Trace, Debug, None and any other value fall to white.
         return LogLevel switch
         {
             LogLevel.Information => "green",
             LogLevel.Warning => "yellow",
             LogLevel.Error => "red",
             LogLevel.Critical => "red",
             _ => "white"
         };
    }

    /// <summary>
    /// Id is the log entry's id, which the log tab asks for entries after.
    /// </summary>
    public static explicit operator LogViewModel(ReplicationLogDataItemDto replicationLogDto)
    {
        // Message and Exception are copied as given, so a null from the DTO replaces the
        // empty-string defaults, and a null DTO throws on the first member access.
        return new LogViewModel
        {
            Id = replicationLogDto.ReplicationLogId,
            LogTime = replicationLogDto.LogTime,
            LogLevel = replicationLogDto.LogLevel,
            Message = replicationLogDto.Message,
            Exception = replicationLogDto.Exception
        };
    }
}
