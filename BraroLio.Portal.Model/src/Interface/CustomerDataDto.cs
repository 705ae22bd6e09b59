/*
 * Carries the detail view of a customer and builds it from a Customer entity through an explicit
 * conversion.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class CustomerDataDto
{
    public int CustomerId { get; set; }
    public int OrgId { get; set; }
    public string CustomerCode { get; set; }
    public string CustomerName { get; set; }
    public bool Active { get; set; }
    public int? ExternalIntIdRef { get; set; }
    /// <summary>
    /// Copies the six scalar values one to one and computes nothing; a null Customer throws as soon
    /// as its first member is read.
    /// </summary>
    public static explicit operator CustomerDataDto(Customer v)
            => new()
            {
                CustomerId = v.CustomerId,
                OrgId = v.OrgId,
                CustomerCode = v.CustomerCode,
                CustomerName = v.CustomerName,
                Active = v.Active,
                ExternalIntIdRef = v.ExternalIntIdRef
            };
}
