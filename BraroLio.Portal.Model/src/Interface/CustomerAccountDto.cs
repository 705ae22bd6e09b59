/*
 * Holds one customer account as a node of an account tree. ChildAccount nests further nodes of the
 * same type, ParentAccountId points upward, and NodeLevel and Path record the node's position.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// A customer account entity.
/// </summary>
public class CustomerAccountDto
{
   public int CustomerId { get; set; }  

   public int AccountId { get; set; } 
  
   public string AccountNumber { get; set; } = string.Empty;

   public bool IsHasChild { get; set; }

   public int? ParentAccountId { get; set; } 

   public string SiteCode { get; set; }

   public int NodeLevel { get; set; } 
   
   /// <summary>
   /// Starts as an empty list, so a leaf account has no children rather than null.
   /// </summary>
   public List<CustomerAccountDto> ChildAccount { get; set; } = new List<CustomerAccountDto>();
  
   public string Address { get; set; } = string.Empty;
  
   public string AccountName { get; set; } = string.Empty;

   public string CustomerCode { get; set; } = string.Empty;
  
   public string Path { get; set; } = string.Empty;
}
