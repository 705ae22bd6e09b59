/*
 * Describes a titled table for transfer: DataColumns holds per-column metadata and Data holds the
 * rows, each row an array of objects. The nested DataColumn carries display, lookup, unit and
 * range settings. Its two checks classify a column independently, one by its Aggregation and one
 * by its DataColumnType.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class DataFrame
{
    public string Title { get; set; } = string.Empty;
    public List<DataColumn> DataColumns { get; set; } = new List<DataColumn>();
    public List<object[]> Data { get; set; } = new List<object[]>();

    public class DataColumn
    {
        public string Name { get; set; } = string.Empty;
        public string? Description { get; set; }

        public DataColumnType DataColumnType { get; set; }
        public int? DiscreteValues { get; set; }
        public int[]? ValueLookup { get; set; }
        public string[]? ValueNames { get; set; }
        public string[]? ValueColours { get; set; }
        public object[]? DiscreteValueList { get; set; }

        public AggregationType Aggregation { get; set; }
        public string? Unit { get; set; }

        public List<UnitConversion>? UnitsAvailable { get; set; }

        public string? AxisName { get; set; }

        public object? Configuration { get; set; }

        public object? MinValue { get; set; }
        
        public object? MaxValue { get; set; }
        /// <summary>
        /// Returns true only for the Raw, Sum, Average, Max and Min aggregations, and false for any
        /// other AggregationType value.
        /// </summary>
        public bool IsValueType()
        {
            switch (Aggregation)
            {
                case AggregationType.Raw:
                case AggregationType.Sum:
                case AggregationType.Average:
                case AggregationType.Max:
                case AggregationType.Min:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true for the nine column types listed below, and false for every other
        /// DataColumnType. It does not look at DiscreteValues or DiscreteValueList.
        /// </summary>
        public bool IsDiscreteValue()
        {
            switch (DataColumnType)
            {
                case DataColumnType.Channel:
                case DataColumnType.Meter:
                case DataColumnType.ChannelType:
                case DataColumnType.TimeOfUse:
                case DataColumnType.Tariff:
                case DataColumnType.SubSite:
                case DataColumnType.MeterType:
                case DataColumnType.Quality:
                case DataColumnType.Interval:
                    return true;
                default:
                    return false;
            }   
        }
    }

    /// <summary>
    /// Pairs a unit name with a decimal multiplier; UnitsAvailable on a column holds a list of
    /// these.
    /// </summary>
    public record UnitConversion(string Unit, decimal Mult);

    /// <summary>
    /// Ten value kinds, from String to Null, including Object and Array.
    /// </summary>
    public enum DataType
    {
        String,
        Number,
        Int,
        Date,
        DateTime,
        Time,
        Boolean,
        Object,
        Array,
        Null,
    }
}
