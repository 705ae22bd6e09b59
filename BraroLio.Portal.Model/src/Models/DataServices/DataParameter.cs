/*
 * Describes one named parameter of a data query. It carries four role flags and a value type, and
 * derives a display format and a column name the first time they are read, then keeps them.
 */
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Models.DataServices;

public record DataParameter(string Name)
{
    /// <summary>
    /// Starts as String, so Type reads String until something assigns it.
    /// </summary>
    private Enums.DataParameterType? _type = Enums.DataParameterType.String;
    private string? _format;
    private string? _ColName;

    public string Name { get; init; } = Name;

    public bool IsCategory { get; set; }

    public bool IsDateRange { get; set; }

    public bool IsSeries { get; set; }

    public bool IsValue { get; set; }

    public Enums.DataParameterType Type
    {
        get
        {
            if (_type == null)
            {
                if (Name.Same("ReadDateTime"))
                {
                    _type = Enums.DataParameterType.DateTime;
                }
                else if (Name.Contains("ReadDateTime"))
                {
                    _type = Enums.DataParameterType.DateTime;
                }
                else if (Name.Same("InvoiceMonth"))
                {
                    _type = Enums.DataParameterType.DateTime;
                }
                else if (IsValue)
                {
                    _type = Enums.DataParameterType.Decimal;
                }
                else
                {
                    _type = Enums.DataParameterType.String;
                }
            }

            return _type.Value;
        }
        set => _type = value;
    }

    /// <summary>
    /// The format is derived from Type on first read and kept, so assign Type before reading
    /// Format. With Type = Decimal first, Format gives "0.000". If Format is read first it caches
    /// an empty string, and that string stays even after Type changes.
    /// </summary>
    public string Format
    {
        get
        {
            if (_format == null)
            {
                if (Type == Enums.DataParameterType.DateTime)
                {
                    _format = "yyyy-MM-dd HH:mm:ss";
                }
                else if (Type == Enums.DataParameterType.Decimal)
                {
                    _format = "0.000";
                }
                else if (Type == Enums.DataParameterType.Integer)
                {
                    _format = "0";
                }
                else
                {
                    _format = string.Empty;
                }
            }

            return _format;
        }
        set => _format = value;
    }

    /// <summary>
    /// Falls back to Name on first read and keeps that value. Setting null brings the fallback back
    /// on the next read.
    /// </summary>
    public string ColName
    {
        get
        {
            if (_ColName == null)
            {
                _ColName = Name;
            }

            return _ColName;
        }
        set => _ColName = value;
    }
}
