/*
 * Looks up addresses through an external HTTP service whose two URL prefixes come from settings.
 * ListAsync sends the user's partial text to the autocomplete prefix and turns each returned
 * string into an AddressItemDto. GetAddress sends one chosen address to the details prefix, reads
 * the JSON into AddressifyAddressModel and copies it into an AddressDataDto. Both methods share
 * one HttpClient and the two prefixes, which are read once in the constructor. The URL-escaped
 * term is appended straight after the prefix, so each configured prefix must end exactly where the
 * term belongs.
 */
using System.Text.Json;
using Common;
using Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.CoreServices;

public class AddressService : IAddress
{
    private readonly InternalContext _internalContext;
    private readonly HttpClient _httpClient;
    private readonly string _autocomplete;
    private readonly string _addressDetails;

    internal AddressService(InternalContext internalContext)
    {
        _internalContext = internalContext;

        // Responses sent gzip- or deflate-compressed are unpacked by the handler, so the later
        // ReadAsStringAsync calls see plain JSON text.
        var handler = new HttpClientHandler()
        {
            AutomaticDecompression = System.Net.DecompressionMethods.GZip |
                                     System.Net.DecompressionMethods.Deflate
        };

        // Passing false leaves the handler undisposed when the client is disposed.
        _httpClient = new HttpClient(handler, false);

        _autocomplete = internalContext.Settings.AddressLookup.AuAddress.UrlAutoComplete;
        _addressDetails = internalContext.Settings.AddressLookup.AuAddress.UrlDetails;
    }

    public async Task<QueryResult<AddressItemDto>> ListAsync(AddressQueryDto? queryRequest)
    {
        // A null query is treated like an empty one, so it falls into the blank-address return
        // below.
        queryRequest ??= new AddressQueryDto();

        var result = new QueryResult<AddressItemDto>();

        // Blank input returns an empty result with no permission check and no HTTP call.
        if (string.IsNullOrWhiteSpace(queryRequest.Address))
        {
            return result;
        }

        // Permissions are checked before the outgoing request, so a caller without access never
        // reaches the external service.
        _internalContext.ValidatePermissions();

        var response = await _httpClient.GetAsync($"{_autocomplete}{Uri.EscapeDataString(queryRequest.Address)}");
        if (!response.IsSuccessStatusCode)
        {
            throw new AlsalioArgumentException($"Find Similar Address Info Lookup Error :{response.StatusCode.ToString()}");
        }

        // The body must be a JSON array of strings. For example, ["1 A St","1 B St"] gives two
        // items, while the literal null gives the empty result.
        var rootArray = JsonSerializer.Deserialize<List<string>>(await response.Content.ReadAsStringAsync());

        if (rootArray == null)
        {
            return result;
        }

        result.Items = rootArray.Select(a => new AddressItemDto { Address = a }).ToList();

        return result;
    }

    public async Task<AddressDataDto> GetAddress(string addressTerm)
    {
        var result = new AddressDataDto();

        if (string.IsNullOrWhiteSpace(addressTerm))
        {
            return result;
        }

        var response = await _httpClient.GetAsync($"{_addressDetails}{Uri.EscapeDataString(addressTerm)}");
        if (!response.IsSuccessStatusCode)
        {
            throw new AlsalioArgumentException($"Find Similar Address Info Lookup Error :{response.StatusCode.ToString()}");
        }

        // No serializer options are passed, so JSON property names are matched case-sensitively
        // against AddressifyAddressModel.
        var dto = JsonSerializer.Deserialize<AddressifyAddressModel>(await response.Content.ReadAsStringAsync());

        if (dto == null)
        {
            return result;
        }

        // Each field set here falls back to an empty string, so none of them is null after a
        // successful lookup.
        result.State = dto.State ?? "";
        result.PostCode = dto.Postcode ?? "";

        result.BuildingOrPropertyName = dto.BuildingName ?? "";

        result.FlatOrUnitType = dto.UnitType ?? "";
        result.FlatOrUnitNumber = dto.UnitNumber ?? "";

        result.FloorOrLevelType = dto.LevelType ?? "";
        result.FloorOrLevelNumber = dto.LevelNumber ?? "";

        result.StreetName = dto.Street ?? "";
        result.StreetType = dto.StreetType ?? "";
        result.StreetSuffix = dto.StreetSuffix ?? "";

        result.SuburbOrPlaceOrLocality = dto.Suburb ?? "";

        result.AddressLine = dto.AddressLine1 ?? "";

        result.SingleLineAddress = dto.AddressFull ?? "";

        // NumberFirst becomes HouseNumber only when it parses as a whole int. "12" gives 12, while
        // "12A", an empty value or null all give 0.
        if (string.IsNullOrEmpty(dto.NumberFirst))
        {
            result.HouseNumber = 0;
        }
        else
        {
            if (int.TryParse(dto.NumberFirst, out var streetNumber))
            {
                result.HouseNumber = streetNumber;
            }
            else
            {
                result.HouseNumber = 0;
            }

        }

        return result;
    }
}

/// <summary>
/// Shape of the details response. Properties without an attribute must match the JSON names
/// exactly. The four coordinate properties below map to underscore names such as Street_Longitude.
/// Valid is a non-nullable bool, so it is false when absent.
/// </summary>
public class AddressifyAddressModel
{
    public string? AddressFull { get; set; }

    public string? AddressLine1 { get; set; }

    public string? AddressLine2 { get; set; }

    public string? Suburb { get; set; }
    public string? Number { get; set; }

    public string? NumberFirst { get; set; }

    public string? NumberLast { get; set; }

    public string? StreetSuffix { get; set; }

    public string? StreetSuffixFull { get; set; }

    public string? State { get; set; }

    public string? Street { get; set; }

    public string? StreetLine { get; set; }

    public string? BuildingName { get; set; }

    public string? StreetType { get; set; }

    public string? StreetTypeFull { get; set; }

    public string? UnitType { get; set; }

    public string? UnitTypeFull { get; set; }

    public string? UnitNumber { get; set; }

    public string? LevelType { get; set; }

    public string? LevelTypeFull { get; set; }

    public string? LevelNumber { get; set; }

    public string? Postcode { get; set; }

    public double? Longitude { get; set; }

    public double? Latitude { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("Street_Longitude")]
    public double? StreetLongitude { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("Street_Latitude")]
    public double? StreetLatitude { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("Suburb_Longitude")]
    public double? SuburbLongitude { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("Suburb_Latitude")]
    public double? SuburbLatitude { get; set; }

    public string? Meshblock { get; set; }

    public string? Meshblock2016 { get; set; }

    public string? Meshblock2021 { get; set; }

    public string? Gnaf_ID { get; set; }

    public bool Valid { get; set; }
}
