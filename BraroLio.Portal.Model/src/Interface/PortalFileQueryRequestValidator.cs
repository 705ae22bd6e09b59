/*
 * Applies the QueryRequestValidator rules to PortalFileQueryDto without adding any.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
    public class PortalFileQueryRequestValidator : QueryRequestValidator<PortalFileQueryDto>
    {
        public PortalFileQueryRequestValidator()
        {
        }
    }
}
