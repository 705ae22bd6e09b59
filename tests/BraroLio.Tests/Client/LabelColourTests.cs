/*
 * Checks that label chips get white text on dark backgrounds and black text on light ones, for
 * six-, three- and eight-digit hex colours, and black text whenever the background is null, empty
 * or not hex.
 */
using BraroLio.Portal.Client.Helpers;

namespace BraroLio.Tests.Client;

/// <summary>Label chips take black or white text by their background.</summary>
public class LabelColourTests
{
    [Theory]
    [InlineData("#103C54", "#FFFFFF")]
    [InlineData("#FFD41E", "#000000")]
    [InlineData("#fff", "#000000")]
    [InlineData("#000000FF", "#FFFFFF")]
    public void TextColour_ContrastsWithTheBackground(string background, string expected)
    {
        Assert.Equal(expected, LabelHelper.GetContrastingTextColor(background));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("teal")]
    public void UnreadableBackground_GetsBlackText(string? background)
    {
        Assert.Equal("#000000", LabelHelper.GetContrastingTextColor(background));
    }
}
