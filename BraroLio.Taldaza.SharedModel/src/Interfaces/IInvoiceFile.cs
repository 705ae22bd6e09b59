using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

/// <summary>
/// Received network invoice files.
/// </summary>
public interface IInvoiceFile : IEntity<IInvoiceFileInstance,
    InvoiceFileDataDto,
    InvoiceFileCreateDto,
    InvoiceFileQueryDto,
    InvoiceFileItemDto>
{
}

/// <summary>
/// One invoice file record.
/// </summary>
public interface IInvoiceFileInstance : IEntityInstance<
    InvoiceFileDataDto,
    InvoiceFileUpdateDto>
{
}
