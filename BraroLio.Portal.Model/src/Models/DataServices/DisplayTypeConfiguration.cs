namespace BraroLio.Portal.Model.Models.DataServices
{
	// A DisplayType (in the context of a dataservices display type configuration) is basically the type of rendition (line, scatter etc) combined
	// With what specific item in that trace should be translated to an axis.
	// e.g. "WithExportAndDemand" is a kind of line graph with a defined Y Axis (step), X Axis (time) and a Secondary Y Axis(kW demand).

	public class DisplayTypeConfiguration
	{
		public string Name { get; set; } = string.Empty;

		public string Title { get; set; } = string.Empty;

		public string Description { get; set; } = string.Empty;
	}
}
