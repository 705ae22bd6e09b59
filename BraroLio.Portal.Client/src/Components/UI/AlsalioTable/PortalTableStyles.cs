/*
 * Groups layout settings for a table's paper container and rows; the string values are CSS class
 * names or inline style fragments with preset defaults.
 */
namespace BraroLio.Portal.Client.Components.UI.AlsalioTable
{
    public class PortalTableStyles
    {
        public int PaperElevation { get; set; }
        public string GridPadding { get; set; } = "pa-5";
        public string PaperColor { get; set; } = "transparent";
        public string PaperHeight { get; set; } = " 100%;";
        public string PaperClass { get; set; } = "d-flex";

        public string TableItemStyle { get; set; } = "";
        public string PaddingLeft { get; set; } = ""; 
    }

}
