/*
 * Obsolete organisation item whose equality, hash and text form all rest on OrgName alone; it can
 * be built from an Org entity by explicit cast.
 */
using System;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Taldaza.SharedModel.Interfaces
{
    [Obsolete]
    public class OrgItemDto
    {
        #region Properties

        public int OrgId { get; set; }

        public string OrgCode { get; set; } = string.Empty;

        public string OrgName { get; set; } = string.Empty;

        #endregion Properties

        #region Overrides
        /// <summary>
        /// Items with the same name but different ids or codes count as equal. A null or
        /// non-OrgItemDto argument gives false, unless OrgName here is also null.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var converted = obj as OrgItemDto;
            return converted?.OrgName == OrgName;
        }

        public override int GetHashCode()
        {
            // Hashes only the name so that it agrees with Equals; a null name hashes to 0.
            return OrgName?.GetHashCode() ?? 0;
        }

        public override string? ToString()
        {
            return OrgName;
        }
        #endregion Overrides

        #region Methods

        /// <summary>
        /// Copies id, name and code one to one into a new item.
        /// </summary>
        public static explicit operator OrgItemDto(Org org)
        {
            return new OrgItemDto
            {
                OrgId = org.OrgId,
                OrgName = org.OrgName,
                OrgCode = org.OrgCode
            };
        }

        #endregion Methods
    }
}
