using FluentValidation;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// A validator that ensures an instance of <see cref="EventQueryDto"/> is valid.
/// </summary>
public class EventQueryRequestValidator : QueryRequestValidator<EventQueryDto>
{
}
/// <summary>
/// A validator that ensures an instance of <see cref="EventQueryDto"/> is valid for a download.
/// </summary>
public class EventDownLoadQueryValidator : DownloadQueryRequestValidator<EventQueryDto>
{
}
