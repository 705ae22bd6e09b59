/*
 * Validates group download queries using only the rules inherited from its generic base validator.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface;

public class GroupDownLoadQueryValidator : DownloadQueryRequestValidator<GroupQueryDto>
{
    public GroupDownLoadQueryValidator()
    {
       
    }
}
