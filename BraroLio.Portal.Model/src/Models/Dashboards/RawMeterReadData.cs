/*
 * Raw interval meter reads for one account and date range, with each record serialized under short
 * JSON keys. Integer quality and time-of-use codes on a record are turned into enums by
 * ReadQualityCode and TouCode.
 */
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Models.Dashboards
{
	public class RawMeterReadData : BaseDashboardModel
	{
		public string Account { get; set; } = string.Empty;

		public DateTime FromDate { get; set; }

		public DateTime ToDate { get; set; }

		public List<ReadValueRecord> Values { get; set; } = [];

		public class ReadValueRecord
		{
			[JsonPropertyName("Ch")]
			public string Channel { get; set; }

			[JsonPropertyName("Ct")]
			public int ChannelType { get; set; }

			[JsonPropertyName("Mtr")]
			public string SerialNumber { get; set; }

			[JsonPropertyName("Rg")]
			public string RegisterId { get; set; }

			[JsonPropertyName("D")]
			public DateTime ReadDateTime { get; set; }

			[JsonPropertyName("Rt")]
			public RawReadDirection ReadType { get; set; }

			[JsonPropertyName("I")]
			public int Interval { get; set; }

			[JsonPropertyName("V")]
			public decimal ReadValue { get; set; }

			[JsonPropertyName("Q")]
			public int ReadQuality { get; set; }

			/// <summary>
			/// The ranges are checked in ascending order, so the first bound that matches wins. For
			/// example, 5 gives Actual, 50 gives Final, 150 gives Sub, 205 gives MarketEstimate,
			/// exactly 210 gives InternalEst, and 211 or more gives Missing. Negative values fall
			/// into Actual. As a method, it is never serialized.
			/// </summary>
			public RawReadQualityCode ReadQualityCode()
			{
				if (ReadQuality < 10)
				{
					return RawReadQualityCode.Actual;
				}
				else if (ReadQuality < 100)
				{
					return RawReadQualityCode.Final;
				}
				else if (ReadQuality < 200)
				{
					return RawReadQualityCode.Sub;
				}
				else if (ReadQuality < 210)
				{
					return RawReadQualityCode.MarketEstimate;
				}
				else if (ReadQuality == 210)
				{
					return RawReadQualityCode.InternalEst;
				}
				else
				{
					return RawReadQualityCode.Missing;
				}
			}

			[JsonPropertyName("Tou")]
			public int Tou { get; set; }

			/// <summary>
			/// This is a plain cast with no range check, so a Tou of 9 yields an enum value with no
			/// named member. JsonIgnore keeps it out of the JSON, leaving Tou as the only
			/// serialized form.
			/// </summary>
			[JsonIgnore]
			public RawReadTou TouCode
			{
				get
				{
					return (RawReadTou)Tou;
				}
			}

			[JsonPropertyName("Tf")]
			public string Tariff { get; set; } // This is a stringified version of the current PlanCategoryLink so it looks like "Day Time 2kW"
		}

		/// <summary>
		/// The numbers here are the codes ReadQualityCode returns, not the raw ReadQuality ranges.
		/// </summary>
		public enum RawReadQualityCode
		{
			Actual = 0,
			Final = 1,
			Sub = 2,
			MarketEstimate = 3,
			InternalEst = 4,
			Missing = 5,
		}

		public enum RawReadDirection
		{
			Consumption = 0,
			Reactive = 1,
		}

		public enum RawReadTou
		{
			Unknown = 0,
			Peak = 1,
			OffPeak = 2,
			Shoulder = 3,
			Controlled = 4,
			Flat = 5,
		}
	}
}
