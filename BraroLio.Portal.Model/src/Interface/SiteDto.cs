/*
 * Site DTOs at three levels of detail. SiteDataDto carries the full record, with a structured
 * address, config data and labels, and implements ILabelDataDto. SiteItemDto is a flatter row in
 * which the network and physical address are plain strings. SiteQueryDto adds nullable filters to
 * the label-aware query base. Neither validator declares any rule, so every update or query object
 * passes them.
 */
using FluentValidation;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Models;

namespace BraroLio.Portal.Model.Interface;

public class SiteDataDto : ILabelDataDto
{
    public string SiteCode { get; set; }
    public string SiteName { get; set; }
    /// <summary>
    /// From here on most fields are nullable, while SiteCode and SiteName are non-nullable but have
    /// no initializer.
    /// </summary>
    public string? SiteDescription { get; set; }
    public string? AccountName { get; set; }
    public string? AccountNumber { get; set; }
    public string? DataAgentCode { get; set; }
    public string? DataAgentName { get; set; }
    public string? NetworkCode { get; set; }
    public string? NetworkName { get; set; }
    public string? MeterTypeCode { get; set; }
    public string? ReadTypeCode { get; set; }
    public string? SiteAddress { get; set; }
    public bool LifeSupport { get; set; }
    public bool SensitiveLoad { get; set; }
    public AddressPhyscial? PhysicalAddress { get; set; }
    public SiteConfigData? ConfigData { get; set; }
    /// <summary>
    /// Starts as an empty list, so code can add labels without a null check unless the list is
    /// replaced.
    /// </summary>
    public List<LabelItemDto> Labels { get; set; } = new();
}

public class SiteItemDto
{
    public string SiteCode { get; set; }
    public string SiteName { get; set; }
    public string AccountNumber { get; set; }
    public string Network { get; set; }
    public bool LifeSupport { get; set; }
    /// <summary>
    /// A single string here, whereas SiteDataDto carries the address as an AddressPhyscial object
    /// plus a separate SiteAddress string.
    /// </summary>
    public string PhysicalAddress { get; set; }
    public List<LabelItemDto> Labels { get; set; } = new(); 
}

public class SiteUpdateDto
{
    
}

public class SiteUpdateDtoValidator : AbstractValidator<SiteUpdateDto>
{
    public SiteUpdateDtoValidator()
    {
        
    }
}

public class SiteQueryDto : QueryRequestWithLabels
{ 
    public string? SiteCode { get; set; }
    public string? AccountNumber { get; set; }
    public string? PhysicalAddress { get; set; }
    /// <summary>
    /// bool? rather than bool, so a query can leave the flag unset, which is distinct from asking
    /// for false.
    /// </summary>
    public bool? LifeSupport { get; set; }
    public string? Network { get; set; }
}

public class SiteQueryDtoValidator : AbstractValidator<SiteQueryDto>
{
    public SiteQueryDtoValidator()
    {
    }
}
public class SiteNodeDto
{
}
