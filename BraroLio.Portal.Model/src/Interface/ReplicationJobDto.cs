using FluentValidation;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;


// Create a FluentValidation validator for ReplicationJobDataUpdateDto
public class ReplicationJobNodeDataUpdateDtoValidator : AbstractValidator<ReplicationJobDataUpdateDto>
{
    /// <summary>
    /// No rules are declared, so any combination of the nullable update fields is accepted.
    /// </summary>
    public ReplicationJobNodeDataUpdateDtoValidator()
    {

    }
}

// Query validation is used by the DTO query endpoint
public class ReplicationJobNodeDataQueryRequestValidator : QueryRequestValidator<ReplicationJobDataQueryDto>
{
    /// <summary>
    /// Relies only on the base query rules, and the DTO query endpoint uses it.
    /// </summary>
    public ReplicationJobNodeDataQueryRequestValidator()
    {


    }
}
