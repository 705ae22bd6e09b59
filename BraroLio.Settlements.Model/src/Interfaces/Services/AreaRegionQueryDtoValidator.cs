/*
 * Validators for area-region queries and downloads; the empty constructors leave all validation to
 * the base validator classes.
 */
using System.Diagnostics.CodeAnalysis;
using FluentValidation;
using BraroLio.Portal.Model;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public partial class AreaRegionQueryRequestValidator : QueryRequestValidator<AreaRegionQueryDto>
{
    public AreaRegionQueryRequestValidator()
    {

    }
}

public partial class AreaRegionDownLoadQueryValidator : DownloadQueryRequestValidator<AreaRegionQueryDto>
{

    public AreaRegionDownLoadQueryValidator()
    {

    }
}
