namespace BraroLio.Portal.Model.Interface;


/// <summary>
/// A site with accounts, meter data, service requests, history and labels.
/// </summary>
public interface ISiteInstance: IEntityInstance<SiteDataDto, SiteUpdateDto> , ILabelSupportedEntityInstance<SiteDataDto>
{
    IAccount Accounts { get; }

    IMeterData MeterData { get; }


    /// <summary>
    /// Unlike the other members, the service request and history collections can be set.
    /// </summary>
    IServiceRequest ServiceRequests { get; set; }
    
   ISiteHistory SiteHistories { get; set; }

   /// <summary>
   /// Get Diagram Details for Specified Site
   /// </summary>
   /// <returns></returns>
   Task<DiagramDto> GetDiagram();
}
