// STAND-IN: the address lookup service (autocomplete and details of Australian addresses), which is
// outside this program. The server maps it at /stubs/address: GET autocomplete?term= answers the full
// addresses that hold every word of the term, GET details?term= the parts of the address named in
// full. The addresses are the rows a person puts in the CSV file of the setting AddressLookup:File
// (start.sh: data/addresses.csv), one address a line, with the header
// unit,number,street,street_type,suburb,state,postcode. The settings
// ServiceSettings:AddressLookup:AuAddress:UrlAutoComplete / UrlDetails point the portal at it.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;

namespace BraroLio.Stubs.AddressLookup;

public static class AddressLookupEndpoints
{
    public static IEndpointConventionBuilder MapAddressLookup(this IEndpointRouteBuilder app, string pattern, IConfiguration config)
    {
        var file = config["AddressLookup:File"];
        var group = app.MapGroup(pattern);
        group.MapGet("autocomplete", (string? term) =>
        {
            var words = (term ?? "").Split(' ', ',').Where(x => x.Length > 0).ToList();
            return Results.Json(Read(file).Select(x => x.AddressFull)
                .Where(x => words.All(w => x.Contains(w, StringComparison.OrdinalIgnoreCase))).Take(10).ToList());
        });
        group.MapGet("details", (string? term) =>
            Read(file).FirstOrDefault(x => string.Equals(x.AddressFull, term?.Trim(), StringComparison.OrdinalIgnoreCase)) is { } address
                ? Results.Json(address, new System.Text.Json.JsonSerializerOptions())
                : Results.NotFound());
        return group;
    }

    private static List<LookupAddress> Read(string? file)
    {
        if (string.IsNullOrWhiteSpace(file) || !File.Exists(file)) return [];
        return File.ReadAllLines(file).Skip(1).Where(x => x.Trim().Length > 0)
            .Select(line => line.Split(',').Select(x => x.Trim()).ToArray())
            .Where(x => x.Length >= 7)
            .Select(x => new LookupAddress(x[0], x[1], x[2], x[3], x[4], x[5], x[6])).ToList();
    }
}

/// <summary>
/// One address, in the names of the lookup service's details answer.
/// </summary>
public record LookupAddress(string UnitNumber, string NumberFirst, string Street, string StreetType, string Suburb, string State, string Postcode)
{
    public string AddressLine1 => $"{(UnitNumber.Length > 0 ? UnitNumber + "/" : "")}{NumberFirst} {Street} {StreetType}".Trim();
    public string AddressFull => $"{AddressLine1}, {Suburb} {State} {Postcode}";
    public string Number => NumberFirst;
}
