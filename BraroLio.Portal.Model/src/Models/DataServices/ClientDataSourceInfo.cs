/*
 * Describes a selectable client data source and derives display hints from its icon and
 * description text.
 */
using System;

namespace BraroLio.Portal.Model.Models.DataServices
{
    public class ClientDataSourceInfo
    {
        public string Name { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// True when the icon text begins with http in any letter case, which also covers https;
        /// the empty default gives false.
        /// </summary>
        public bool IsImageIcon => Icon.StartsWith("http", StringComparison.InvariantCultureIgnoreCase);
        public bool NoImage => string.IsNullOrEmpty(Icon);
        public bool IsHtmlDescription => Description.StartsWith("<div", StringComparison.InvariantCultureIgnoreCase);
    }
}
