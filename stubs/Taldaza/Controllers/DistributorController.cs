// STAND-IN (Taldaza back end, see TaldazaRepo.cs): distributors, as Taldaza.FrontEnd's IDistributor calls them.
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Stubs.Taldaza.Controllers;

[Route("api/org/{org}/taldaza/distributor")]
public class DistributorController : TaldazaControllerBase
{
    [HttpGet]
    public async Task<QueryResult<DistributorItemDto>> List(string org, [FromQuery] DistributorQueryDto query)
    {
        await new DistributorQueryRequestValidator().ValidateAndThrowAsync(query);
        var orgId = await OrgId(org);
        var items = await DistributorItemDto.Select(Repo.Distributors.Where(d => d.OrgId == orgId)).ToListAsync();
        return Page(items.Where(d =>
            (string.IsNullOrEmpty(query.DistributorCode) || d.DistributorCode == query.DistributorCode)
            && (query.JurisdictionId == null || d.JurisdictionId == query.JurisdictionId)
            && (query.DistributorIdList == null || query.DistributorIdList.Length == 0 || query.DistributorIdList.Contains(d.DistributorId))
            && Matches(query.Search, d.DistributorCode, d.Name, d.Abn, d.Description)), query);
    }

    [HttpGet("{id}")]
    public async Task<DistributorDataDto> Data(string org, string id) => (DistributorDataDto)await Find(org, id);

    [HttpPost]
    public async Task<DistributorDataDto> Create(string org, DistributorCreateDto item)
    {
        await new DistributorCreateDtoValidator().ValidateAndThrowAsync(item);
        var orgId = await OrgId(org);
        if (await Repo.Distributors.AnyAsync(d => d.OrgId == orgId && d.DistributorCode == item.DistributorCode))
            throw new ArgumentException($"Distributor {item.DistributorCode} already exists");
        var distributor = new Distributor { Type = eTaldazaParticipantType.Distributor };
        item.ApplyTo(distributor, orgId);
        Repo.Distributors.Add(distributor);
        await Repo.SaveChangesAsync();
        return (DistributorDataDto)distributor;
    }

    [HttpPut("{id}")]
    public async Task<DistributorDataDto> Update(string org, string id, DistributorUpdateDto item)
    {
        var distributor = await Find(org, id);
        item.DistributorId = distributor.DistributorId;
        await new DistributorUpdateDtoValidator().ValidateAndThrowAsync(item);
        item.ApplyTo(distributor);
        await Repo.SaveChangesAsync();
        return (DistributorDataDto)distributor;
    }

    /// <summary>
    /// A distributor by its id, or by its code.
    /// </summary>
    private async Task<Distributor> Find(string org, string id)
    {
        var orgId = await OrgId(org);
        var distributors = Repo.Distributors.Where(d => d.OrgId == orgId);
        var distributor = int.TryParse(id, out var distributorId)
            ? await distributors.FirstOrDefaultAsync(d => d.DistributorId == distributorId)
            : await distributors.FirstOrDefaultAsync(d => d.DistributorCode == id);
        return distributor ?? throw new AlsalioNotFoundException($"Distributor {id} not found");
    }
}
