/*
 * Reads a data view configuration from the DataViewMaster parameter when the component
 * initializes. It then passes that configuration to the OnApply callback when OnApplyClick runs.
 */
using System.Text.Json.Serialization;
using CsvHelper.Configuration.Attributes;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Utilities;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Service.Implementations;
using BraroLio.Portal.Model.Models.DataServices;
using static BraroLio.Portal.Model.Models.DataServices.DataViewConfiguration;

namespace BraroLio.Portal.Controls.DataService;

public partial class DisplayControl
{
    [Parameter] public DataViewMasterService DataViewMaster { get; set; }
    [Parameter] public EventCallback<DataViewConfiguration> OnApply { get; set; }
    #region Properties
    /// <summary>
    /// The initial instance is replaced in OnInitializedAsync by the service's Config.
    /// </summary>
    DataViewConfiguration _dataViewConfiguration = new DataViewConfiguration();
    DataViewConfiguration _initialDataViewConfiguration = new DataViewConfiguration();
    #endregion
    #region Overrides
    protected override Task OnInitializedAsync()
    {
        // DataViewMaster must already be set by the parent, because Config is read here without a
        // null check.
        _dataViewConfiguration = DataViewMaster.Config;
        return base.OnInitializedAsync();
    }
    #endregion
    #region Events
    void OnApplyClick()
    {
        OnApply.InvokeAsync(_dataViewConfiguration);
    }
    #endregion
}
