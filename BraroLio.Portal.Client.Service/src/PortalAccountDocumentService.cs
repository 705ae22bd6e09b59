/*
 * Client for the documents of one account in an organisation, with every route under
 * api/org/{org}/Account/{account}/documents. Create sends a multipart form made of the DTO's text
 * fields plus one part per attached file. List and download turn a query DTO into a query string.
 * A separate call streams the files of selected document ids. The shorter overloads fill in
 * defaults and delegate to the full versions.
 */
using Common.Interfaces;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalAccountDocumentService(IHttpClientService httpClient, string orgCode, string accountNumber) :
    IAccountDocument
{
    public IAccountDocumentInstance this[string name] => throw new System.NotImplementedException();

    public IAccountDocumentInstance this[int id] => throw new System.NotImplementedException();

    /// <summary>
    /// Text parts take their DTO property names as part names. Every file shares the part name
    /// "files" and keeps its own file name.
    /// </summary>
    public async Task<AccountDocumentDataDto> CreateAsync(AccountDocumentCreateDto item, FormFile[] files)
    {
        var content = new MultipartFormDataContent
        {
            {
                new StringContent(item.DocumentType.ToString()),
                nameof(AccountDocumentCreateDto.DocumentType)
            },
            {
                new StringContent(item.Description),
                nameof(AccountDocumentCreateDto.Description)
            }
        };

        // PaymentAmount is added only when it has a value, so the form omits the field otherwise.
        if (item.PaymentAmount.HasValue)
            content.Add(
                new StringContent(item.PaymentAmount?.ToString() ?? string.Empty),
                nameof(AccountDocumentCreateDto.PaymentAmount)
            );

        // files must not be null, since foreach would throw. An empty array sends only the text
        // fields.
        foreach (var file in files)
        {
            var fileContent = new ByteArrayContent(file.Bytes);
            // MediaTypeHeaderValue.Parse throws FormatException on a malformed content type,
            // ending the create before any request is made.
            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(file.ContentType);
            content.Add(fileContent, "files", file.FileName);
        }

        return await httpClient.PostFileAsync<AccountDocumentDataDto>(
            $"api/org/{orgCode}/Account/{accountNumber}/documents",
            content
        );
    }

    public async Task<QueryResult<AccountDocumentDataDto>> ListAsync(AccountDocumentQueryDto req)
    {
        // A null query falls back to page 0 with 10 items. The parameterless ListAsync relies on
        // this by passing null.
        req ??= new AccountDocumentQueryDto
        {
            PageSize = 10,
            PageNum = 0
        };
        // The query string goes straight after "documents", so the list route has no extra
        // segment.
        var queryDic = req.ToDictionary()
            .Clone()
            .ToQueryString();

        return await httpClient.GetAsync<QueryResult<AccountDocumentDataDto>>(
            $"api/org/{orgCode}/Account/{accountNumber}/documents{queryDic}");
    }

    /// <summary>
    /// Creates a document with no attached files.
    /// </summary>
    public Task<AccountDocumentDataDto> CreateAsync(AccountDocumentCreateDto item) => CreateAsync(item, []);

    public Task<QueryResult<AccountDocumentDataDto>> ListAsync() => ListAsync(null!);

    public Task<PortalFileDataDto> DownLoadAsync() => DownLoadAsync(new AccountDocumentQueryDto());

    public Task<PortalFileDataDto> DownLoadAsync(AccountDocumentQueryDto query) => DownLoadAsync(query, null);

    /// <summary>
    /// The document list as a file; a blank format leaves the choice to the server.
    /// </summary>
    public async Task<PortalFileDataDto> DownLoadAsync(AccountDocumentQueryDto query, string? format)
    {
        // A null query here becomes a plain default DTO, without the page settings that ListAsync
        // applies.
        var qsb = (query ?? new AccountDocumentQueryDto()).ReadQueryRequest();
        if (!string.IsNullOrWhiteSpace(format)) qsb.Add("format", format);
        return await httpClient.GetAsync<PortalFileDataDto>(
            $"api/org/{orgCode}/Account/{accountNumber}/documents/download{qsb.ToQueryString()}");
    }

    public MetaData Info()
    {
        // Blocks the calling thread on the anonymous metadata GET.
        return httpClient.GetAsAnonymousAsync<MetaData>($"api/org/{orgCode}/Account/{accountNumber}/documents/info")
            .GetAwaiter().GetResult();
    }

    public async Task<Stream> DownloadDocumentFilesAsync(int[] idArr)
    {
        // Ids are joined with commas, so [3, 7] gives documents/download?ids=3,7. An empty array
        // sends "ids=" with no value.
        return await httpClient.GetStreamAsync($"api/org/{orgCode}/Account/{accountNumber}/documents/download?ids={string.Join(",", idArr)}");
    }
}
