/*
 * Holds one local area's energy figures for a settlement date, run and period, as a CSV record
 * with upper-case property names.
 */
using System;
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model.Emms
{
    public class SetLocalAreaEnergy
    {
        //Not Null
        [Format("yyyy-MM-dd")]
        public DateTime SETTLEMENTDATE { get; set; }
        /// <summary>
        /// The run number and the period are decimal here, whereas the other records hold run
        /// numbers as int.
        /// </summary>
        public decimal SETTLEMENTRUNNO { get; set; }
        public decimal PERIODID { get; set; }
        public string LOCALAREAID { get; set; } = string.Empty;

        //Null
        public decimal? UFE { get; set; }
        public decimal? DDME { get; set; }
        public decimal? TME { get; set; }
        public decimal? ADME { get; set; }
        public decimal? ADMELA { get; set; }
        [Format("yyyy-MM-dd HH:mm:ss")]
        public DateTime? LASTCHANGED { get; set; }
    }
}
