/*
 * Projects area entities into list rows that carry codes and billing versus market volumes, with
 * difference figures derived from the two volumes.
 */
using FluentValidation;
using System;
using System.Linq;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaItemDto
    {
        /// <summary>
        /// Builds a deferred projection that fills only AreaCode and Geo; the region, participant
        /// and volume fields keep their defaults until they are set elsewhere.
        /// </summary>
        public static IQueryable<AreaItemDto> Select(IQueryable<Entities.Area> source)
        {
            return source.Select(v => new AreaItemDto
            {
                AreaCode = v.AreaCode,
                Geo = v.Geo,
            });
        }

        public string AreaCode { get; set; } = string.Empty;
        public string Geo { get; set; } = string.Empty;
        public string RegionCode { get; set; } = string.Empty;
        public string ParticipantCode { get; set; } = string.Empty;
        public decimal BillingGrossMWh { get; set; } = 0;
        public decimal MarketGrosMWh { get; set; } = 0;
        public decimal DiffMWh { get { return BillingGrossMWh - MarketGrosMWh; } }
        /// <summary>
        /// Gives the magnitude only; for example, billing 5 and market 7 give 2.
        /// </summary>
        public decimal AbsDiffMWh { get { return Math.Abs(BillingGrossMWh - MarketGrosMWh); } }




    }


}
