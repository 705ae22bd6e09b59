/*
 * Unit tests that run two list services against an in-memory repository. ContextOver wraps a
 * FakeCoreRepo in an InternalContext with a fixed login, org and user. Each test builds its own
 * named fake sets, calls ListAsync, and checks the paged result.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.Settlement;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.OrgServices;
using BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;
using Microsoft.Extensions.Logging.Abstractions;
using MockQueryable;

namespace BraroLio.Tests.Service;

public class OrgListTests
{
    /// <summary>
    /// Only the repository, logger, settings and clock are real objects here, and every other
    /// constructor argument is passed as null!. The org code acme matches the OrgCode on the test
    /// contracts.
    /// </summary>
    private static InternalContext ContextOver(ICoreRepo repo) =>
        new(null!, null!, NullLogger.Instance, repo, null!, null!, [], null!, null!, null!, null!,
            new ServiceSettings(), null!, new DateTimeProvider(), null!, null!)
        {
            EntityLogin = new Login { LoginId = 9, Status = LoginStatus.Active },
            EntityOrg = new Org { OrgId = 1, OrgCode = "acme" },
            UserItemDto = new UserItemDto { UserId = 5, OrgId = 1, LoginId = 9, IsActive = true }
        };

    [Fact]
    public async Task Swap_contracts_are_listed_for_the_purchase_contracts_region()
    {
        // Both rows share the org code and differ only in region, so the NSW1 filter should leave
        // exactly the second one.
        var contracts = new List<Contract>
        {
            new() { ContractId = 1, ContractName = "Cap QLD", OrgCode = "acme", Region = "QLD1" },
            new() { ContractId = 2, ContractName = "Swap NSW", OrgCode = "acme", Region = "NSW1" },
        };
        // BuildMock from MockQueryable supplies a queryable that supports async enumeration,
        // alongside the plain list.
        var repo = FakeCoreRepo.Create(("Contracts", new FakeSet<Contract>(contracts, contracts.BuildMock())));

        var result = await new SwapContractService(ContextOver(repo))
            .ListAsync(new ISwapContract.SwapContractQueryDto { Region = "NSW1", PageNum = 1, PageSize = 1000 });

        Assert.Equal(1, result.TotalCount);
        Assert.Equal("Swap NSW", Assert.Single(result.Items).ContractName);
    }

    [Fact]
    public async Task A_note_list_whose_from_date_is_after_its_to_date_is_refused()
    {
        // An empty set is enough here: the dates are one day out of order, so the result should be
        // refused with a FromCreatedDate error and no items.
        var repo = FakeCoreRepo.Create(("Notes", new FakeSet<Note>([])));

        var result = await new NoteService(ContextOver(repo)).ListAsync(new NoteQueryDto
        {
            FromCreatedDate = new DateTime(2025, 3, 2), ToCreatedDate = new DateTime(2025, 3, 1)
        });

        Assert.False(result.IsSuccess);
        Assert.Contains("FromCreatedDate", result.Errors.Keys);
        Assert.Empty(result.Items);
    }
}
