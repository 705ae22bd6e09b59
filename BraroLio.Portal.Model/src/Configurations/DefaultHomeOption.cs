/*
 * Describes a default home entry; ToString returns only Label, so displays show the label.
 */
namespace BraroLio.Portal.Model.Configurations;

public class DefaultHomeOption
{
    public string Label { get; set; } = string.Empty;

    public string Path { get; set; } = string.Empty;

    public string Resource { get; set; } = "/org/home";

    public override string ToString()
    {
        return Label;
    }
}
