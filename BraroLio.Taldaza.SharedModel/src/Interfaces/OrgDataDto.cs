/*
 * Obsolete flat carrier for an organisation's id, code and name, whose strings start empty instead
 * of null.
 */
using System;

namespace BraroLio.Taldaza.SharedModel.Interfaces
{
    [Obsolete]
    public class OrgDataDto
    {
        #region Properties
        public int OrgId { get; set; }

        public string OrgCode { get; set; } = string.Empty;

        public string OrgName { get; set; } = string.Empty;

        #endregion Properties
    }
}
