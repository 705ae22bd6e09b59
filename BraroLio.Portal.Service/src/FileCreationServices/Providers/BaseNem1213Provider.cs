using Common;
using Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.FileCreationServices.Providers;
public abstract class BaseNem1213Provider : AccountCsvSiteBasedProvider
{
    /// <summary>
    /// Maps a numeric read quality to a letter, and unknown values map to "*". For qualities above
    /// 5 the read method is appended: quality 100 with method 2 gives "S2", while 0 gives "A"
    /// alone.
    /// </summary>
    protected string MakeQuality(int readQuality, int readMethod)
    {
        string quality = readQuality switch
        {
            //No quality
            0 => "A",
            5 => "N",

            //Estimate
            10 => "F",

            //Actual reads
            100 => "S",
            110 => "T",
            200 => "F",
            210 => "G",
            220 => "C",

            //or previous value
            250 => "?",

            //Error or bad.
            255 => "X",
            _ => "*",
        };

        if (readQuality > 5)
        {
            quality += readMethod.ToString();
        }

        return quality;
    }

    /// <summary>
    /// Formats a read as a fixed-width unsigned string, with the integer width being precision
    /// minus scale. Example: 123.45 with precision 7 and scale 2 gives power 5, mask "00000.00" and
    /// "00123.45".
    /// </summary>
    protected string MakeRead(decimal? indexValue, int? indexScale, int? indexPrecision)
    {
        indexValue ??= 0;
        indexPrecision ??= 0;
        indexScale ??= 0;

        var negative = -1;
        // The sign is dropped, so -5 and 5 format the same.
        if (indexValue < 0)
        {
            indexValue = negative * indexValue;
        }

        // At this point if Precision less than Scale, we swap them.
        // Format of string will be Precision followed by Scale.
        // Precision cannot be less than scale.
        if (indexPrecision < indexScale)
        {
            (indexPrecision, indexScale) = (indexScale, indexPrecision);
        }

        //Compute power
        var power = (int)indexPrecision - (int)indexScale;

        // When precision equals scale, the width comes from the value's own digit count and 3
        // decimals are used. Example: 123.45 gives "123.450".
        if (power == 0)
        {
            power = indexValue.Value > 0 ? Math.Max((int)Math.Log10((double)indexValue.Value) + 1, 0) : 0;
            indexScale = 3;
        }

        // Chop off the extra digits on the left.
        var pow = (decimal)Math.Pow(10, power);

        // Digits beyond the width are removed. Example: 123456 with power 3 becomes 456, giving
        // "456.00".
        if (indexValue > pow)
        {
            indexValue %= pow;
        }

        // Merge the 2 sections. Adds pad 0s to the left and right so they are always the same size.
        var mask = new string('0', power) + "." + new string('0', (int)indexScale);
        return indexValue.Value.ToString(mask);

    }
}
