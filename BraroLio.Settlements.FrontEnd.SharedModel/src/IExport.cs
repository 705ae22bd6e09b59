using System.Collections.Generic;
using System.Threading.Tasks;
using BraroLio.Settlements.FrontEnd.SharedModel.Requests;

namespace BraroLio.Settlements.FrontEnd.SharedModel;

public interface IExport
{
    /// <summary>
    /// Query the export files uploaded data
    /// </summary>
    /// <param name="participantCode">Filter results by specific participant, if not provided returns globally generated files</param>
    /// <returns></returns>
    Task<PageResponse<ExportFileDto>> GetExportFiles( string participantCode );


    /// <summary>
    /// Get a list of export files for the selected case. A single file should be created for
    /// each template used as part of generating the settlement files for the case
    /// </summary>
    /// <param name="caseId"></param>
    /// <returns></returns>
    Task<List<ExportDetail>> GetExportedFiles( int caseId );

    /// <summary>
    /// Paged export files for one year; the request item carries a string filter.
    /// </summary>
    Task<PageResponse<ExportDetail>> GetParticipantExportedFiles( int year, PageRequest<string> request );

    /// <summary>
    /// Paged export details filtered by the optional trigger, participant and export name in the
    /// request item.
    /// </summary>
    Task< PageResponse <ExportDetail >> ExportDetails( PageRequest<ExportDetailRequest> request );

    /// <summary>
    /// Returns a string for one export detail, scoped to a participant.
    /// </summary>
    Task<string> DownloadExportDetailFile( string participantCode, int exportDetailId );
}
