/*
 * Shows the run history of one job and the detail of a chosen run. Whenever parameters are set,
 * the component resets its state and gets the settlement service from the injected client. It then
 * loads the job's runs, wraps each one as a display record and selects the first. It renders the
 * list, then loads that run's detail and step history through the same method used when another
 * run is picked.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Text.Json;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents;

[Authorize]
public partial class CalendarJobDetail
{
    [Inject]
    private ISettlementOrgClientServiceProvider SettlementClient { get; set; } = default!;
    [Parameter, EditorRequired]
    public string OrgCode { get; set; } = String.Empty;

    [Parameter, EditorRequired]
    public string JobName { get; set; } = string.Empty;

    private ISettlementService _settlementService = default!;

    private VInstancesAllDto _selectedJobDetail = new VInstancesAllDto();

    List<JobHistoryListItemDto> _details = new List<JobHistoryListItemDto>();

    private List<JobDisplayHistoryItem>? _history;

    private JobDisplayHistoryItem? _selectedInstance;

	/// <summary>
	/// Parses the text and writes it back indented; blank input gives an empty string, and text
	/// that fails to parse comes back unchanged.
	/// </summary>
	private static string FormatJson(string jsonString)
	{
		if (string.IsNullOrWhiteSpace(jsonString))
		{
			return string.Empty;
		}
		try
		{
			var jsonElement = JsonDocument.Parse(jsonString);
			var options = new JsonSerializerOptions { WriteIndented = true };
			return JsonSerializer.Serialize(jsonElement, options);
		}
		catch
		{
			return jsonString;
		}
	}


    /// <summary>
    /// Both service calls finish before any field changes, so if either one throws, the previous
    /// selection and its detail stay shown together.
    /// </summary>
    private async Task SelectedInstanceChanged(JobDisplayHistoryItem newValue)
    {
        VInstancesAllDto selectedJobDetail = await _settlementService
            .GetJobInstanceDetail(
                newValue.TaskHub,
                newValue.InstanceId,
                newValue.JobInstance.ExecutionId);
        List<JobHistoryListItemDto> details = await _settlementService
            .GetJobInstanceHistory(
                newValue.TaskHub,
                newValue.InstanceId,
                newValue.JobInstance.ExecutionId,
                0);
        _selectedInstance = newValue;
        _selectedJobDetail = selectedJobDetail;
        _details = details;
    }

	protected override async Task OnParametersSetAsync()
	{
		// Clears the previous job's rows first so stale data is not shown while the new job loads.
		_history?.Clear();
		_details.Clear();
		_selectedInstance = null;
		_selectedJobDetail = new VInstancesAllDto();
		await base.OnParametersSetAsync();

		_settlementService = await SettlementClient.GetSettlementService();
		List<VJob> history = await _settlementService.GetJobHistory(JobName);
		_history = history
			.Select(x => new JobDisplayHistoryItem(x))
			.ToList();
		_selectedInstance = _history.FirstOrDefault();
		_details = new List<JobHistoryListItemDto>();
		// Renders the run list before the detail lookups for the selected run finish.
		await InvokeAsync(() => StateHasChanged());
		if (_selectedInstance is not null)
		{
			await SelectedInstanceChanged(_selectedInstance);
		}
	}
	/// <summary>
	/// Wraps a run for display; equality and hashing both rest on the wrapped run, and a missing
	/// last time shows as the default date converted to local time.
	/// </summary>
	public record JobDisplayHistoryItem (VJob JobInstance)
    {
        public string TaskHub => JobInstance.TaskHub;

        public string InstanceId => JobInstance.InstanceId;

        public string Status => JobInstance.RuntimeStatus;

        public DateTime LastRun => JobInstance.LastTime.GetValueOrDefault().ToLocalTime();

        public override int GetHashCode()
        {
            return JobInstance.GetHashCode();
        }

        public override string ToString()
        {
            return $"{this.InstanceId} : {this.JobInstance.RuntimeStatus} {this.JobInstance.LastTime.GetValueOrDefault().ToLocalTime():ddd dd-MM-yy hh:mm tt}";
        }
    }
}
