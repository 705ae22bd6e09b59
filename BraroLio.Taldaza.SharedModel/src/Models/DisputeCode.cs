/*
 * Defines an internal dispute code, with a decimal priority, a category enum and a flag saying
 * whether the dispute must be raised automatically.
 */
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class DisputeCode
{
    public int DisputeCodeId { get; set; }
    public string? Code { get; set; }
    public string? Name { get; set; }
    public bool AutoRaiseRequired { get; set; }
    public string? Description { get; set; }
    public decimal Priority { get; set; }
    public eDisputeCodeCategory Category { get; set; }
}
