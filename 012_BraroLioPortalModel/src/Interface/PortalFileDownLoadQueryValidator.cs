using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Qdos;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// Reuses the file query shape for downloads; all checks come from DownloadQueryRequestValidator.
/// </summary>
public class PortalFileDownLoadQueryValidator : DownloadQueryRequestValidator<PortalFileQueryDto>
{
	public PortalFileDownLoadQueryValidator()
	{
	}
}
