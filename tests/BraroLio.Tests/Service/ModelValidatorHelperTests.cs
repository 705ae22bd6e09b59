/*
 * Checks that ModelValidatorHelper runs data-annotation validation over every property and returns
 * each failure.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Service.Helpers;

namespace BraroLio.Tests.Service;

public class ModelValidatorHelperTests
{
    private class Upload
    {
        [Required] public string? FileName { get; set; }
        [StringLength(5)] public string? Description { get; set; }
    }

    [Fact]
    public void Every_annotated_property_is_checked()
    {
        // FileName is missing and "too long" is 8 characters against a limit of 5, which gives two
        // results. A null Description passes StringLength.
        Assert.False(ModelValidatorHelper.Validate(new Upload { Description = "too long" }, out var results));
        Assert.Equal(2, results.Count);
        Assert.True(ModelValidatorHelper.Validate(new Upload { FileName = "a.pdf" }, out results));
        Assert.Empty(results);
    }

    [Fact]
    public void A_null_model_throws()
    {
        Assert.Throws<ArgumentNullException>(() => ModelValidatorHelper.Validate<Upload>(null!, out _));
    }
}
