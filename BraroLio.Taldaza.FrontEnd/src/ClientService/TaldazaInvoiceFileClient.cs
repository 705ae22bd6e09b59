/*
 * Sends received-invoice-file requests for one organisation to the portal web API through the
 * shared entity operations, with query and download validators on the list client and an update
 * validator on each instance client.
 */
using Common.Interfaces;
using FluentValidation;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Received invoice files: "api/org/{orgCode}/taldaza/invoicefile".
/// </summary>
public class TaldazaInvoiceFileClient(IHttpClientService httpClient, string orgCode)
    : TaldazaClientEntityService<IInvoiceFileInstance, InvoiceFileDataDto, InvoiceFileCreateDto, InvoiceFileQueryDto,
        InvoiceFileItemDto>(httpClient, orgCode), IInvoiceFile
{
    public override string EntityName => "invoicefile";

    /// <summary>
    /// Both properties return a new validator on each read; this list client overrides no create
    /// validator.
    /// </summary>
    protected override IValidator<InvoiceFileQueryDto> QueryValidator => new InvoiceFileQueryRequestValidator();
    protected override IValidator<InvoiceFileQueryDto> DownloadValidator => new InvoiceFileDownLoadQueryValidator();

    /// <summary>
    /// Each indexer read builds a new instance client sharing this client's HTTP client and org
    /// code.
    /// </summary>
    public override IInvoiceFileInstance this[string name] => new TaldazaInvoiceFileInstanceClient(HttpClient, OrgCode, name);
    public override IInvoiceFileInstance this[int id] => new TaldazaInvoiceFileInstanceClient(HttpClient, OrgCode, id);
}

public class TaldazaInvoiceFileInstanceClient : TaldazaClientEntityInstanceService<InvoiceFileDataDto, InvoiceFileUpdateDto>,
    IInvoiceFileInstance
{
    public TaldazaInvoiceFileInstanceClient(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id) { }
    public TaldazaInvoiceFileInstanceClient(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name) { }

    public override string EntityName => "invoicefile";
    protected override IValidator<InvoiceFileUpdateDto> UpdateValidator => new InvoiceFileUpdateDtoValidator();
}
