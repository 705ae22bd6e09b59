/*
 * One diagram kind, Site (0), whose Description gives the lower-case text "site".
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums
{
    public enum DiagramType
    {
        [Description("site")]
        Site,
    }
}
