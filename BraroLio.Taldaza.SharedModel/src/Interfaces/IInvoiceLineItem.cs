/*
 * Line item contract over the base IEntity, plus a ListAsync overload that takes a batch of review
 * requests and returns item DTOs. Here the update DTO fills the IEntity slot that IDispute gives
 * its create DTO, and it is also the instance's update type.
 */
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Response;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

public interface IInvoiceLineItem : IEntity<IInvoiceLineItemInstance, 
    TaldazaInvoiceLineItemDto, 
    TaldazaInvoiceLineItemUpdateDto, 
    TaldazaInvoiceLineItemQueryDto,
    TaldazaInvoiceLineItemItemDto>
{
    Task<List<TaldazaInvoiceLineItemItemDto>> ListAsync(List<TaldazaInvoiceReviewRequest> request);
}

/// <summary>
/// One invoice line item.
/// </summary>
public interface IInvoiceLineItemInstance : IEntityInstance<
    TaldazaInvoiceLineItemDto,
    TaldazaInvoiceLineItemUpdateDto>
{
}
