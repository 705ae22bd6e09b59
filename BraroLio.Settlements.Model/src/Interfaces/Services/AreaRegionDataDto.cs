/*
 * Turns an AreaRegion entity into a data transfer object that holds its area and region codes,
 * using an explicit cast.
 */
using System.Security.AccessControl;


namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaRegionDataDto
    {
        /// <summary>
        /// Copies the area-to-region pair as it is.
        /// </summary>
        public static explicit operator AreaRegionDataDto(Entities.AreaRegion v)
        {
            // A null entity throws NullReferenceException here, because v is read without a check.
            return new AreaRegionDataDto()
            {
                Area = v.Area,
                Region = v.Region,
            };
        }

        /// <summary>
        /// Both codes start as empty strings, so an object built without the cast never has null
        /// codes.
        /// </summary>
        public string Area { get; set; } = string.Empty;
        public string Region { get; set; } = string.Empty;

    }

}
