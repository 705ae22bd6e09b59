/*
 * Holds a numbered quality code and its name, and TableName exposes the table name as a constant.
 */
using System.ComponentModel.DataAnnotations;

namespace BraroLio.Portal.Model.Entities;

public class QualityCode
{
    public const string TableName = "QualityCodes";

    public int QualityCode1 { get; set; }

    public string? QualityName { get; set; }
}
