/*
 * Builds a demo data frame of daily energy readings, with random running entry and export totals
 * and a net column.
 */
namespace BraroLio.Portal.Model.Interface;

public static class DataFrameSamples
{
    public static DataFrame GenerateDemo365DaysEnergyWithQualityMeterType()
    {
        DataFrame df = new()
        {
            Title = "Daily Energy Consumption"
        };

        df.DataColumns.Add(new DataFrame.DataColumn { Name = "ReadingDate" });
        df.DataColumns.Add(new DataFrame.DataColumn { Name = "MeterType" });
        df.DataColumns.Add(new DataFrame.DataColumn { Name = "Entry" });
        df.DataColumns.Add(new DataFrame.DataColumn { Name = "Export" });
        df.DataColumns.Add(new DataFrame.DataColumn { Name = "Net" });

        decimal entry = 100;
        decimal export = 100;

        // Each generated year always covers 2023, whatever the current date, and yields 365 rows
        // with one value for each declared column.
        for (DateOnly date = new DateOnly(2023, 1, 1); date <= new DateOnly(2023, 12, 31); date = date.AddDays(1))
        {
            System.Random random = new();
            // Next(-10, 10) returns -10 to 9, and Max clamps negatives to 0, so each total never
            // falls and rises 0 to 9 a day; e.g. a draw of -4 adds 0, a draw of 7 adds 7.
            entry += System.Math.Max(0, random.Next(-10, 10));
            export += System.Math.Max(0, random.Next(-10, 10));

            // Days on or after today get type 2; earlier days get 1 when a 0-99 draw is above 90,
            // so 91-99, about 9%, otherwise 0.
            int meterTypeInt = date >= DateOnly.FromDateTime(System.DateTime.Today)
                ? 2
                : random.Next(0, 100) > 90 ? 1 : 0;

            // Values follow the column order declared above, and Net is entry minus export.
            df.Data.Add(new object[] { date, meterTypeInt, entry, export, entry - export });
        }

        return df;
    }
}
