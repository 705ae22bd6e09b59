/*
 * Describes a configurable data view: date range and interval settings, a list of query
 * definitions with their render settings, display layout, consolidation options and extra
 * parameters. The Queries setter renumbers every query's GroupNumber by account whenever
 * GroupByAccount is true at the moment of assignment. GroupByAccount defaults to true, so in an
 * initializer or deserialization that sets Queries before GroupByAccount is set to false, the
 * numbering is still applied. Adding to or editing the list in place does not renumber, so call
 * SetGroupNumberByAccount afterwards.
 */
using System.Text.Json;
using BraroLio.Common.Enums;

namespace BraroLio.Portal.Model.Models.DataServices
{
	public class DataViewConfiguration
	{
		/// <summary>
		/// The backing list starts empty, so Queries is not null unless null is assigned. Assigning
		/// null while GroupByAccount is true throws, because SetGroupNumberByAccount iterates the
		/// list.
		/// </summary>
		private List<QueryDefinition> _queries = [];

		public string Duration { get; set; } = string.Empty;
		public string Interval { get; set; } = string.Empty;
		public int MinimumIntervalPeriod { get; set; } = 1;
		public int MinimumInterval { get; set; } = 5;

		public List<QueryDefinition> Queries
		{
			get
			{
				return _queries;
			}
			set
			{
				_queries = value;

				// Recalculate GroupNumbers IF grouping is enabled
				if (this.GroupByAccount)
				{
					SetGroupNumberByAccount();
				}
			}
		}

		// how many days old from now can this data view go
		public int DurationInDays { get; set; }

		public MainDisplay Display { get; set; }

		public string DefaultCompareConfigType { get; set; }

		public bool ShowCompareConfigSelection { get; set; } = true;

		public bool EnableConsolidate { get; set; } = true;

		public int? MaxConsolidateNumber { get; set; }

		public string Customer { get; set; } = string.Empty;

		public string SiteCode { get; set; } = string.Empty;

		public string Account { get; set; } = string.Empty;

		// Enable/disable grouping by account
		public bool GroupByAccount { get; set; } = true;

		public List<DataViewParameter> AdditionalParameters { get; set; } = [];

		// Method to set GroupNumber based on Account
		public void SetGroupNumberByAccount()
		{
			// Groups are numbered from 1 in the order each account first appears, and null and
			// empty accounts share one key. For accounts A, B, A, null, "" the numbers are 1, 2,
			// 1, 3, 3. Keys use the default case-sensitive comparer, so "a" and "A" get separate
			// groups.
			Dictionary<string, int> accountGroupMap = [];
			int groupCounter = 1;

			foreach (QueryDefinition query in this.Queries)
			{
				string accountKey = query.Account ?? string.Empty;

				if (!accountGroupMap.ContainsKey(accountKey))
				{
					accountGroupMap[accountKey] = groupCounter++;
				}

				query.GroupNumber = accountGroupMap[accountKey];
			}
		}

		public record DataViewParameter(string Name, string Value, bool Locked = false);

		public class QueryDefinition(string name, string dataSource, RenderDefinition display, string series, string values, string account, List<string> accounts = null, string categories = null)
		{
			public string Name { get; set; } = name;

			public string Account { get; set; } = account;

			public List<string> Accounts { get; set; } = accounts;

			public string DataSource { get; set; } = dataSource;

			public RenderDefinition Display { get; set; } = display;

			public string Series { get; set; } = series;

			public string Values { get; set; } = values;

			public string Categories { get; set; } = categories;

			/// <summary>
			/// Each new instance gets a fresh Guid. Deserialization then overwrites it with the
			/// stored value, which is why Clone sets Id again afterwards.
			/// </summary>
			public string Id { get; set; } = Guid.NewGuid().ToString();

			public bool UseParentDateRange { get; set; } = true;

			public DateTime SelfFromDate { get; set; }

			public DateTime SelfToDate { get; set; }

			public int GroupNumber { get; set; }

			/// <summary>
			/// The JSON round trip builds the clone through the primary constructor and then sets
			/// the remaining public properties, so nested objects such as Display are copied rather
			/// than shared. GroupNumber, dates and UseParentDateRange carry over unchanged, and
			/// only Id is replaced.
			/// </summary>
			public QueryDefinition Clone()
			{
				QueryDefinition clone = JsonSerializer.Deserialize<QueryDefinition>(JsonSerializer.Serialize(this));
				clone.Id = Guid.NewGuid().ToString(); // Create a NEW unique identifier for the clone
				return clone;
			}
		}

		public class MainDisplay
		{
			public string Title { get; set; }
			public int? RowNumber { get; set; }
			public int? ColumnNumber { get; set; }
			public IList<object> GridSubplot { get; set; }
		}

		/// <summary>
		/// Only target is required. All other arguments fall back to the defaults shown, including
		/// XAxisFrom "ReadDate". YAxisAnchor also starts as "x" even though it is not a constructor
		/// parameter.
		/// </summary>
		public class RenderDefinition(
			string target,
			string category = null,
			string series = null,
			string value = null,
			string title = null,
			bool rangeSlider = false,
			SubPlotLineAttributes addHorizontalLine = null,
			SubPlotLineAttributes addVerticalLine = null,
			string yRange = null,
			string lineShape = null,
			string xAxisFrom = "ReadDate", string onYAxis = null, string onXAxis = null)
		{
			public string Target { get; set; } = target;

			public string Category { get; set; } = category;

			public string Series { get; set; } = series;

			public string Value { get; set; } = value;

			public string Title { get; set; } = title;

			public bool RangeSlider { get; set; } = rangeSlider;

			public SubPlotLineAttributes AddHorizontalLine { get; set; } = addHorizontalLine;

			public SubPlotLineAttributes AddVerticalLine { get; set; } = addVerticalLine;

			public string YRange { get; set; } = yRange;

			public string LineShape { get; set; } = lineShape;
			
			public string XAxisFrom { get; set; } = xAxisFrom;

			public string YAxisAnchor { get; set; } = "x";

			public string YAxisTitle { get; set; } = string.Empty;

			public string XAxisTitle { get; set; } = string.Empty;

			public string OnYAxis { get; set; } = onYAxis;

			public string OnXAxis { get; set; } = onXAxis;

			public string TraceHoverTemplate { get; set; } = string.Empty;

			public string YAxisOverlaying { get; set; }

			public string YAxisSide { get; set; }

			public bool ShowSeriesId { get; set; }

			public string SeriesId { get; set; } = string.Empty;
		}
	}
}
