/*
 * Describes one detail line of a settlement exception, placing market and billing values side by
 * side with an optional channel and date range. The three static factories each set a fixed
 * category, throw on a null or empty description, and fill in the format and comparison unit for
 * their kind.
 */
using System;
using Common.Exceptions;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Entities
{
    public class SettlementExceptionDetail
    {
        public int ExceptionId { get; set; }
        public ExceptionDetailCategory Category { get; set; }
        public string Description { get; set; } = string.Empty;
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Starts empty, but MissingDataDetail and MeterDataDifferenceDetail assign their channel
        /// argument, which defaults to null, so those details end with a null Channel when none is
        /// given.
        /// </summary>
        public string? Channel { get; set; } = string.Empty;
        /// <summary>
        /// Only ConfigDifferenceDetail lets a caller set this; the other factories keep the default
        /// true.
        /// </summary>
        public bool IsComparable { get; set; } = true;
        public string Market { get; set; } = string.Empty;
        public string Billing { get; set; } = string.Empty;
        public string UnitOfComparison { get; set; } = string.Empty;
        public ExceptionDetailFormat Format { get; set; }

        public static SettlementExceptionDetail ConfigDifferenceDetail(string description, string market,
           string billing, DateTime? startDate, DateTime? endDate, bool isComparable = true)
        {
            // Null and empty both throw, and the message then reads just "description:" because
            // the appended value is empty.
            if(string.IsNullOrEmpty(description))
                throw new AlsalioInvalidReferenceException("description:" + description);
            // Format is Text and UnitOfComparison stays empty; a null market or billing becomes an
            // empty string, unlike in the other factories, which store what they are given.
            return new()
            {
                Category = ExceptionDetailCategory.ConfigDifference,
                Format = ExceptionDetailFormat.Text,
                Description = description,
                Market = market ?? string.Empty,
                Billing = billing ?? string.Empty,
                StartDate = startDate,
                EndDate = endDate,
                IsComparable = isComparable
            };
        }

        public static SettlementExceptionDetail MissingDataDetail(string description,
            string market, string? billing, string? channel = null, DateTime? startDate = null, DateTime? endDate = null)
        {
            if (string.IsNullOrEmpty(description))
                throw new AlsalioInvalidReferenceException("description:" + description);
            // Format is Decimal and the unit is kWh; market, billing and channel are stored as
            // passed, so a null billing stays null despite the empty default.
            return new()
            {
                Category = ExceptionDetailCategory.MissingData,
                Format = ExceptionDetailFormat.Decimal,
                Description = description,
                Market = market,
                Channel = channel,
                Billing = billing,
                StartDate = startDate,
                EndDate = endDate,
                UnitOfComparison = "kWh"
            };
        }

        /// <summary>
        /// Matches MissingDataDetail apart from the category and a caller-chosen format, which
        /// defaults to Decimal; the unit stays kWh whatever format is picked.
        /// </summary>
        public static SettlementExceptionDetail MeterDataDifferenceDetail(string description, string market, string? billing,
            string? channel = null, DateTime? startDate = null, DateTime? endDate = null, ExceptionDetailFormat format = ExceptionDetailFormat.Decimal)
        {
            if (string.IsNullOrEmpty(description))
                throw new AlsalioInvalidReferenceException("description:" + description);
            return new()
            {
                Category = ExceptionDetailCategory.MeterDataDifference,
                Format = format,
                Description = description,
                Channel = channel,
                Market = market,
                Billing = billing,
                StartDate = startDate,
                EndDate = endDate,
                UnitOfComparison = "kWh"
            };
        }
    }
}
