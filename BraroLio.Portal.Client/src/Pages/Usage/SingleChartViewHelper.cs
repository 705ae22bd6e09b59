/*
 * Turns each DataFrame of meter readings into a ChartViewModel that holds Plotly traces, a layout
 * and a table of formatted cells. GetChartList calls DataFrameToSingleChartViewModel once per
 * frame. That method builds grouped bar and line traces through DataFrameToTraces, and the table
 * through GenerateTableHeading and GenerateTableRow. The traces read each row by position: time at
 * 0, usage at 1, tariff segment at 2, demand at 3 and generation at 5. The table instead reads
 * each cell by the type of the column at the same index. No state is shared between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Plotly.Blazor;
using BraroLio.Portal.Model.Interface;
using Plotly.Blazor.Traces;
using BraroLio.Portal.Client.ViewModel.Chart;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.Traces.ScatterLib;
using Plotly.Blazor.ConfigLib;
using YAxisLib = Plotly.Blazor.LayoutLib.YAxisLib;
using YAxisTitle = Plotly.Blazor.LayoutLib.YAxisLib.Title;
using YAxisTitleFont = Plotly.Blazor.LayoutLib.YAxisLib.TitleLib.Font;
using System;

namespace BraroLio.Portal.Client.Pages.Usage
{
	public static class SingleChartViewHelper
	{
		/// <summary>
		/// Charts come out in the same order as the frames, one per frame. An empty list gives an
		/// empty result, and a null list makes the foreach throw.
		/// </summary>
		public static List<ChartViewModel> GetChartList(List<DataFrame> dataFrames)
		{
			List<ChartViewModel>? chartViewModels = new List<ChartViewModel>();

			foreach (DataFrame dataFrame in dataFrames)
			{
				var chartViewModel = DataFrameToSingleChartViewModel(dataFrame);
				chartViewModels?.Add(chartViewModel);
			}

			return chartViewModels;
		}

		/// <summary>
		/// Splits rows into series by the segment value at index 2, so each series gets its own x
		/// list of times. Rows with two or fewer elements are skipped. A row tagged "0" needs at
		/// least six elements and a row tagged "1" at least four.
		/// </summary>
		private static IList<ITrace> DataFrameToTraces(DataFrame dataFrame)
		{
			var traces = new List<ITrace>();
			var x = new List<object>();
			var offPeakX = new List<object>();
			var shoulderX = new List<object>();
			var totalUsageTotal = new List<object>();
			var totalUsagePeak = new List<object>();
			var totalUsageOffPeak = new List<object>();
			var totalUsageShoulder = new List<object>();
			var peakDemand = new List<object>();
			var offPeakDemand = new List<object>();
			var generationTotal = new List<object>();

			foreach (var item in (List<object[]>)dataFrame?.Data)
			{
                if (item.Length > 2)
                    switch (item[2]?.ToString())
                    {
                        // Segment "0" and default rows add to x, the times of the peak, generation
                        // and peak demand series; the off-peak and shoulder series take their own
                        // rows' times.
                        case "0":
                            totalUsagePeak.Add(item[1]);
                            x.Add(item[0]);
                            peakDemand.Add(item[3]);
                            generationTotal.Add(item[5]);
                            break;
                        case "1":
                            totalUsageOffPeak.Add(item[1]);
                            offPeakDemand.Add(item[3]);
                            offPeakX.Add(item[0]);
                            break;
                        case "2":
                            totalUsageShoulder.Add(item[1]);
                            shoulderX.Add(item[0]);
                            break;
                        // A row with no recognised segment still gets a slot at its time, with
                        // nulls in every series so they stay aligned with their times.
                        default:
                            x.Add(item[0]);
                            offPeakX.Add(item[0]);
                            shoulderX.Add(item[0]);
                            totalUsagePeak.Add(null);
                            totalUsageOffPeak.Add(null);
                            totalUsageShoulder.Add(null);
                            generationTotal.Add(null);
                            peakDemand.Add(null);
                            offPeakDemand.Add(null);
                            break;
                    }
            }

            // Peak usage, Generation and Peak Demand share x, so their values pair index by index.
            // For example, a "0" row and a "1" row at the same time give x=[t] and offPeakX=[t],
            // and with grouped bar mode the bars sit side by side at t. The demand lines go on
            // axis y2.
            return new List<ITrace>()
			{
				new Bar{ X = x, Y = totalUsagePeak, Name = "Peak usage"},
                new Bar{ X = offPeakX, Y = totalUsageOffPeak, Name = "Off-peak usage"},
                new Bar{ X = shoulderX, Y = totalUsageShoulder, Name = "Shoulder usage"},
                new Bar{ X = x, Y = generationTotal, Name = "Generation"},

                new Scatter{ X = x, Y = peakDemand, Mode = ModeFlag.Lines, Name = "Peak Demand", YAxis="y2"},
                new Scatter{ X = offPeakX, Y = offPeakDemand, Mode= ModeFlag.Lines, Name = "Off-peak Demand", YAxis="y2"}
            };
		}

		private static ChartViewModel DataFrameToSingleChartViewModel(DataFrame dataFrame)
		{
            var legend_x = 1;
            var legend_y = 6;

			// The image export name is built from the frame title, so a title "Site A" gives the
			// file "meter-data-Site A".
			return new ChartViewModel
			{
				Title = "Consumption",
				Data = DataFrameToTraces(dataFrame),
				Columns = GenerateTableHeading(dataFrame),
				Rows = GenerateTableRow(dataFrame),
				ChartRef = new PlotlyChart(),
				Config = new Config
				{
					DisplayModeBar = DisplayModeBarEnum.True,
					Responsive = true,
					ToImageButtonOptions = new { format = "png", filename = $"meter-data-{dataFrame.Title}" }
				},
				Layout = new Layout
				{
					ShowLegend = true,
					Legend = new List<Legend>()
					{
						new Legend()
						{
							X = legend_x,
							Y = legend_y,
						}
					},
					Colorway = ChartViewModel.Colorway,
					BarMode = BarModeEnum.Group,
					Title = new Plotly.Blazor.LayoutLib.Title
					{
						Text = dataFrame.Title,
						X = 0.05m,
					},
					YAxis = new List<YAxis>
					{
						new YAxis
						{
							// The first axis is the primary "y" for the usage bars. The second
							// becomes "y2", the axis the demand scatter traces name, and it
							// overlays "y" on the right side.
							Title = new YAxisTitle
							{
								Text = "Usage (kWh)"
							}
						},

						new YAxis
						{
							AutoMargin = YAxisLib.AutoMarginFlag.Height,
							Title = new YAxisTitle
							{
								Text = "Demand (kVArh)",
								Font = new YAxisTitleFont
								{
									Size = 12
								},
								Standoff = 0
							},
							Overlaying = "y",
							Side = YAxisLib.SideEnum.Right,
						},
					},
				},
				MinHeight = "400px"
			};
		}

		/// <summary>
		/// Labels follow the column order, so they line up with the cells GenerateTableRow builds.
		/// A column type not listed gets "Heading". A null frame or null DataColumns gives an empty
		/// list.
		/// </summary>
		public static List<string> GenerateTableHeading(DataFrame dataFrame)
		{
			var heading = new List<string>();

			// Heading
			if (dataFrame?.DataColumns != null)
			{
				heading.Clear();
				foreach (var column in dataFrame?.DataColumns)
				{
					switch (column.DataColumnType)
					{
						case DataColumnType.ReadTimeStamp:
							heading.Add("Reading time");
							break;
						case DataColumnType.TotalUsage:
							heading.Add("Consumption(kWh)");
							break;
						case DataColumnType.TotalGeneration:
							heading.Add("Generation(kWh)");
							break;
						case DataColumnType.TariffSegment:
							heading.Add("Time of use");
							break;
						case DataColumnType.RealPowerDemand:
							heading.Add("Demand(kVArh)");
							break;
                        case DataColumnType.QualityCode:
                            heading.Add("Read Quality");
                            break;
                        default:
							heading.Add("Heading");
							break;
					}
				}
			}

			return heading;
		}

		/// <summary>
		/// Gives one list of strings per data row, with each cell formatted by the type of the
		/// column at the same index. It returns an empty list when Data or DataColumns is null.
		/// </summary>
		public static List<List<string>> GenerateTableRow(DataFrame dataFrame)
		{
			var rows = new List<List<string>>();

			//Rows
			if ((List<object[]>)dataFrame?.Data != null)
			{
				if (dataFrame?.DataColumns != null)
				{
					rows.Clear();
					foreach (var item in (List<object[]>)dataFrame?.Data)
					{
						var itemValues = item.Select((x, index) =>
						{
							var colType = dataFrame?.DataColumns[index].DataColumnType;
							if (colType != null)
							{
								switch (colType)
								{
									case DataColumnType.ReadTimeStamp:
										// The timestamp is parsed from its string form with the
										// current culture and rewritten as year-month-day with
										// 24-hour time.
										return DateTime.Parse(x?.ToString())
													.ToString("yyyy-MM-dd HH:mm:ss");
									case DataColumnType.TotalUsage:
										// Numeric cells are rounded to two decimals, so 3.456
										// becomes "3.46". A null cell converts to 0 and shows
										// "0.00".
										return Convert.ToDouble(x?.ToString()).ToString("0.00");
									case DataColumnType.TotalGeneration:
										return Convert.ToDouble(x?.ToString()).ToString("0.00");
									case DataColumnType.TariffSegment:
										// The segment value is used as an index into ValueNames.
										// If ValueNames[1] is "OffPeak", a value of 1 shows
										// "Off-Peak"; every other name passes through unchanged.
										var name = dataFrame?.DataColumns[index]?.ValueNames?[Convert.ToInt16(x?.ToString())];
										return name == "OffPeak" ? "Off-Peak" : name;
									case DataColumnType.RealPowerDemand:
										return Convert.ToDouble(x?.ToString()).ToString("0.00");
									case DataColumnType.QualityCode:
										var lookup = dataFrame?.DataColumns[index]?.ValueLookup;
										if(lookup != null)
										{
											// The code is found by its position in ValueLookup,
											// and the name at that same position in ValueNames is
											// shown. For example, with a lookup of [0, 8], a value
											// of 8 finds position 1 and shows ValueNames[1]. A
											// null cell counts as 0.
											var search = Array.IndexOf(lookup, int.Parse(x?.ToString() ?? "0"));
											return search >= 0 ? dataFrame?.DataColumns[index]?.ValueNames?[search] : "No data";
										}
										else
										{
											return "";
										}
									default:
										break;
								}
							}

							// Columns with no listed type, or a null type, show the raw string
							// form, and a null cell stays null.
							return x?.ToString();
						});

						rows.Add(itemValues.ToList());
					}
				}
			}

			return rows;
		}
	}
}
