/*
 * Shapes reconciliation outcomes for transfer. A flat result for each Taldaza line item is
 * converted from the ReconciliationResult model. Two grouped forms tie several Taldaza line items
 * to several billing line items. The grouped-result form works out its grouped flags from list
 * sizes rather than storing them.
 */
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class ReconciliationResultDto
{
    public int ResultId { get; set; }
    public int TaldazaLineItemId { get; set; }
    /// <summary>
    /// Nullable because a result may have no matching billing line. The conversion fills it from
    /// the model's InvoiceLineItemId.
    /// </summary>
    public int? BillingInvoiceLineItemId { get; set; }
    
    public bool IsBillingGrouped { get; set; }
    public bool IsTaldazaGrouped { get; set; }
    public bool IsDispute { get; set; }
    public int? InvoiceCheckListId { get; set; }

    public eReconciliationMethod ReconciliationMethod { get; set; }
    public decimal Diff { get; set; }

    /// <summary>
    /// Explicit conversion from the stored model. IsDispute is not assigned and stays false.
    /// ReconciliationMethod is cast from an integer with no range check, so a stored number outside
    /// the enum still converts, giving an enum value with no name.
    /// </summary>
    public static explicit operator ReconciliationResultDto(ReconciliationResult item)
    {
        return new ReconciliationResultDto
        {
            ResultId = item.ResultId,
            TaldazaLineItemId = item.TaldazaLineItemId,
            BillingInvoiceLineItemId = item.InvoiceLineItemId,
            IsBillingGrouped = item.IsBillingGrouped,
            IsTaldazaGrouped = item.IsTaldazaGrouped,
            ReconciliationMethod = (eReconciliationMethod)item.ReconciliationMethod,
            InvoiceCheckListId = item.InvoiceCheckListId,
            Diff = item.Diff
        };
    }
}

/// <summary>
/// Adds no members, and the conversion above returns the base type, not this one.
/// </summary>
public class ReconciliationResultDataDto : ReconciliationResultDto { }

public class ReconciliationResultMultiGroupedDto
{
    public int GroupId { get; set; }
    public int InvoiceCheckListId { get; set; }
    public eReconciliationMethod ReconciliationMethod { get; set; }
    public string DistributorCode { get; set; } = string.Empty;
    public string Nmi { get; set; } = string.Empty;

    /// <summary>
    /// All four lists start empty rather than null, so callers can add to them straight away.
    /// </summary>
    public List<int> TaldazaLineItemIds { get; set; } = new List<int>();
    public List<string> TaldazaInvoiceNumbers { get; set; } = new List<string>();
    public List<int> BillingLineItemIds { get; set; } = new List<int>();

    public List<Portal.Model.Interface.InvoiceLineItemDto> BillingInvoiceLineItems { get; set; } = new List<Portal.Model.Interface.InvoiceLineItemDto>();
    public List<TaldazaInvoiceLineItemDto> TaldazaInvoiceLineItems { get; set; } = new List<TaldazaInvoiceLineItemDto>();
}

public class ReconciliationGroupedResultDto
{
    public int TaldazaGroupId { get; set; }

    public List<int> GroupedTaldazaLineItemIds { get; set; } = new List<int>();
    public List<int> GroupedBillingLineItemIds { get; set; } = new List<int>();

    /// <summary>
    /// True only when there are two or more ids: a single id or an empty list gives false.
    /// IsBillingGrouped below follows the same rule.
    /// </summary>
    public bool IsTaldazaGrouped => GroupedTaldazaLineItemIds.Count > 1;

    public eReconciliationMethod ReconciliationMethod { get; set; }

    public int BillingGroupId { get; set; }
    public bool IsBillingGrouped => GroupedBillingLineItemIds.Count > 1;

    public decimal TotalDifference { get; set; }
}
