/*
 * Checks that DistributorCreateDtoValidator accepts a complete create request, and reports exactly
 * one error once JurisdictionId is cleared.
 */
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Tests.Taldaza;

public class DistributorValidatorTests
{
    [Fact]
    public void A_new_distributor_without_a_jurisdiction_is_refused()
    {
        var dto = new DistributorCreateDto { DistributorCode = "DIST1", Name = "Dist Co", Description = "Network", JurisdictionId = eTaldazaJurisdictionCode.NSW };
        var validator = new DistributorCreateDtoValidator();
        // The baseline must pass first, so the later failure can only come from the cleared
        // jurisdiction.
        Assert.True(validator.Validate(dto).IsValid);

        dto.JurisdictionId = null;
        var result = validator.Validate(dto);
        Assert.Equal("Jurisdiction is mandatory", Assert.Single(result.Errors).ErrorMessage);
    }
}
