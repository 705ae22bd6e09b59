/*
 * Per-day meter values for one account between FromDate and ToDate, sent as a dashboard payload.
 * Each DailyValue serializes under short JSON keys set by JsonPropertyName, which keeps large
 * value lists compact.
 */
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Models.Dashboards
{
	public class DailyMeterReadData : BaseDashboardModel
	{
		public string Account { get; set; } = string.Empty;

		public DateTime FromDate { get; set; }

		public DateTime ToDate { get; set; }

		/// <summary>
		/// Values starts as an empty list, so an account with no reads serializes as [] rather than
		/// null.
		/// </summary>
		public List<DailyValue> Values { get; set; } = [];

		public class DailyValue
		{
			/// <summary>
			/// These short keys are the wire names, so renaming a C# property leaves the JSON
			/// unchanged, but changing a key breaks any reader that expects the old one.
			/// </summary>
			[JsonPropertyName("D")]
			public DateTime ReadDate { get; set; }

			[JsonPropertyName("Dv")]
			public int DataVersion { get; set; }

			[JsonPropertyName("Q")]
			public int ReadQuality { get; set; }

			[JsonPropertyName("TS")]
			public DateTime ReadingTimeStampUtc { get; set; }

			[JsonPropertyName("Ex")]
			public decimal Export { get; set; }

			[JsonPropertyName("Im")]
			public decimal Import { get; set; }

			[JsonPropertyName("Pk")]
			public decimal Peak { get; set; }

			[JsonPropertyName("Op")]
			public decimal OffPeak { get; set; }

			[JsonPropertyName("Sh")]
			public decimal Shoulder { get; set; }

			[JsonPropertyName("Kw")]
			public decimal MaxKw { get; set; }

			[JsonPropertyName("KVA")]
			public decimal MaxKVA { get; set; }

			[JsonPropertyName("I")]
			public int Interval { get; set; }

			[JsonPropertyName("Rt")]
			public int ReadType { get; set; }

			[JsonPropertyName("S")]
			public string SiteCode { get; set; }
		}
	}
}
