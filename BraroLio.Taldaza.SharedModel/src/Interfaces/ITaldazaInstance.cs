/*
 * Marked Obsolete, so any use raises a compiler warning; it exposes six entity collections from an
 * instance built on org DTOs.
 */
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

[Obsolete]
public interface ITaldazaInstance : IEntityInstance<
    OrgDataDto,
    OrgUpdateDto>
{
    IDispute DisputeDetail { get; }
    IInvoiceFile InvoiceFile { get; }
    ITaldazaFile TaldazaFile { get; }
    IInvoiceSummary InvoiceSummary { get; }
    IRemittanceDetail RemittanceDetail { get; }
    IDistributor Distributor { get; }

}
