/*
 * Reuses the DownloadQueryRequestValidator rules for PortalFileQueryDto; adds none.
 */
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class PortalFileDownLoadQueryValidator : DownloadQueryRequestValidator<PortalFileQueryDto>
{
	public PortalFileDownLoadQueryValidator()
	{
	}
}
