/*
 * Neither validator adds rules of its own, so calendar queries get only the checks from the
 * inherited query and download base validators.
 */
using FluentValidation;
using BraroLio.Portal.Model;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementCalendarQueryDtoValidator: QueryRequestValidator<SettlementCalendarQueryDto>
{
    public SettlementCalendarQueryDtoValidator()
    {
     
    }
}

public class SettlementCalendarDownLoadQueryValidator : DownloadQueryRequestValidator<SettlementCalendarQueryDto>
{
    public SettlementCalendarDownLoadQueryValidator()
    {
        
    }
}
