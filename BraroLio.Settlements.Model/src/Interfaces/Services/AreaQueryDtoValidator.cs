/*
 * Validators for area queries and downloads; their empty constructors add no rules beyond what the
 * base validators define.
 */
using System.Diagnostics.CodeAnalysis;
using FluentValidation;
using BraroLio.Portal.Model;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public partial class AreaQueryRequestValidator : QueryRequestValidator<AreaQueryDto>
{
    public AreaQueryRequestValidator()
    {

    }
}

public partial class AreaDownLoadQueryValidator : DownloadQueryRequestValidator<AreaQueryDto>
{

    public AreaDownLoadQueryValidator()
    {

    }
}
