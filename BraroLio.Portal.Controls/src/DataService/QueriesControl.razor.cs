/*
 * Declares only parameters: a DataViewMaster service and two argument-free callbacks,
 * QueryStatusChanged and RunAll, supplied by the parent component.
 */
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Service.Implementations;

namespace BraroLio.Portal.Controls.DataService;

public partial class QueriesControl
{
    [Parameter] public DataViewMasterService DataViewMaster { get; set; }
    [Parameter] public EventCallback QueryStatusChanged { get; set; }
    [Parameter] public EventCallback RunAll { get; set; }
}
