/*
 * Shows a scrollable log panel that loads up to 100 entries on start and can poll for newer ones
 * every second. The highest entry Id seen so far is stored and sent as LastRequestedId, so each
 * poll asks for entries after it. A SemaphoreSlim shared by the timer callback and the manual
 * refresh keeps a poll and a reload from running at the same time. Disposal stops the timer so no
 * tick runs after the component goes away. The markup is built by hand in BuildRenderTree, and
 * toolbar buttons switch live mode on and off.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Controls.ViewModels.Dashboard;
using BraroLio.Portal.Controls.ViewModels.Replication;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.Replication
{
    public class LogSummary : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Drives the "Live!" badge and which of the start and stop buttons is enabled.
        /// </summary>
        private bool logLive;
        private Timer? timer = null;
        /// <summary>
        /// Capacity of one: at most one poll or reload holds it at any time.
        /// </summary>
        private readonly SemaphoreSlim pollLock = new SemaphoreSlim(1, 1);
        private string lastTimeLogUpdated;
        /// <summary>
        /// Highest Id currently in logEntries, or 0 when empty; it becomes the next poll's
        /// LastRequestedId.
        /// </summary>
        private int lastLogEntry;

        [Parameter, EditorRequired]
        public Func<LogDataQueryDto, Task<List<LogViewModel>>> OnGetLogs { get; set; }
        private List<LogViewModel> logEntries;

        private LogDataQueryDto logQuery;

        public LogSummary()
        {
            lastTimeLogUpdated = string.Empty;
            logEntries = new List<LogViewModel>();
            logQuery = new LogDataQueryDto() { PageSize = 100 };

        }

        protected override async Task OnInitializedAsync()
        {
            await GetLogItems();
        }

        /// <summary>
        /// Appends results in the order the callback returns them, then recomputes lastLogEntry
        /// from the whole list, so the order of the results does not matter for it.
        /// </summary>
        private async Task GetLogItems()
        {
            var logData = await OnGetLogs(logQuery);
            lastTimeLogUpdated = DateTime.Now.ToString("dd-MM-yy HH:mm:ss");
            foreach (var entry in logData)
            {
                logEntries.Add(entry);
            }
            lastLogEntry = logEntries.Count > 0 ? logEntries.Max(x => x.Id) : 0;
        }

        /// <summary>
        /// Bound to the start button, which is disabled while logLive is true.
        /// </summary>
        private void EnableLogAutoRefresh()
        {
            logLive = true;
            // Polls every 1000 ms starting 1000 ms after enabling. A tick that arrives while a
            // fetch or reload is still running is skipped.
            timer = new Timer(async stateInfo =>
            {
                // Wait(0) tries once without blocking, so a busy lock drops this tick instead of
                // queueing it.
                if (!pollLock.Wait(0)) { return; }
                try
                {
                    // InvokeAsync moves the work onto the renderer's context, where logEntries and
                    // StateHasChanged may be used.
                    await InvokeAsync(() => FireTimer(stateInfo));
                }
                catch (Exception ex)
                {
                    // Passing the exception to the renderer keeps it from being lost on the timer
                    // thread.
                    await DispatchExceptionAsync(ex);
                }
                finally
                {
                    // Released in finally so a failed fetch does not block every later tick and
                    // refresh.
                    pollLock.Release();
                }
            }, new AutoResetEvent(false), 1000, 1000);
        }

        /// <summary>
        /// Stops polling when the component is removed, so no tick touches a disposed component.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await DisableLogAutoRefresh();
        }

        /// <summary>
        /// Clears logLive before disposing, so the badge and buttons update even when no timer
        /// exists. Setting the field to null makes a second call skip the dispose.
        /// </summary>
        private async Task DisableLogAutoRefresh()
        {
            logLive = false;
            if (timer != null)
            {
                await timer.DisposeAsync();
                timer = null;
            }
        }

        /// <summary>
        /// Started from a thread-pool timer through InvokeAsync, so it runs on the renderer's
        /// context.
        /// </summary>
        private async Task FireTimer(object? stateInfo)
        {
            if (logEntries == null) { return; }
            // Asks only for entries newer than the highest Id already held.
            logQuery.LastRequestedId = lastLogEntry;
            var logData = await OnGetLogs(logQuery);
            lastTimeLogUpdated = DateTime.Now.ToString("dd-MM-yy HH:mm:ss");

            if (logData.Count > 0)
            {
                // Sorting ascending and inserting each at index 0 leaves the newest first. For
                // example, with lastLogEntry 120 and results 123, 121, 122, the list starts 123,
                // 122, 121, and lastLogEntry becomes 123.
                foreach (var entry in logData.OrderBy(x => x.Id))
                {
                    logEntries.Insert(0, entry);
                }
                lastLogEntry = logEntries.Count > 0 ? logEntries.Max(x => x.Id) : 0;
            }
            // Runs even when nothing new arrived, so the displayed update time still refreshes.
            StateHasChanged();
        }

        /// <summary>
        /// Waits for the lock instead of skipping, so a manual refresh always runs, after any poll
        /// in progress has finished.
        /// </summary>
        private async Task RefreshLog(MouseEventArgs x)
        {
            await pollLock.WaitAsync();
            try
            {
                // A fresh query resets LastRequestedId, so the reload starts from the first page
                // again.
                logQuery = new LogDataQueryDto() { PageSize = 100 };
                logEntries.Clear();
                await GetLogItems();
                lastLogEntry = logEntries.Count > 0 ? logEntries.Max(a => a.Id) : 0;
                lastTimeLogUpdated = DateTime.Now.ToString("dd-MM-yy HH:mm:ss");
            }
            finally
            {
                pollLock.Release();
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per source position so Blazor's diff can match frames between
        /// renders. Entries in the loop reuse the same numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "pa-2");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudToolBar>(3);
                paper.AddComponentParameter(4, "Dense", true);
                paper.AddComponentParameter(5, "Gutters", false);
                paper.AddAttribute(6, "ChildContent", (RenderFragment)(toolbar =>
                {
                    toolbar.OpenComponent<MudText>(7);
                    toolbar.AddComponentParameter(8, "Typo", Typo.button);
                    toolbar.AddAttribute(9, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(10, "Log");
                    }));
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<MudSpacer>(12);
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<MudText>(14);
                    toolbar.AddComponentParameter(15, "Typo", Typo.caption);
                    toolbar.AddAttribute(16, "ChildContent", (RenderFragment)(text =>
                    {
                        if (logLive)
                        {
                            text.AddMarkupContent(17, "<span Class=\"blink\" style=\"background-color:green; color:white; padding-right:4px; padding-left:4px \">Live!</span>");
                        }
                        text.AddContent(18, lastTimeLogUpdated);
                    }));
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<MudSpacer>(20);
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<MudIconButton>(22);
                    toolbar.AddComponentParameter(23, "Icon", "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M5.77 7.15 7.2 4.78l1.03-1.71c.39-.65 1.33-.65 1.72 0l1.48 2.46-1.23 2.06-1 1.62-3.43-2.06zm15.95 5.82-1.6-2.66-3.46 2L18.87 16H20c.76 0 1.45-.43 1.79-1.11.14-.28.21-.58.21-.89 0-.36-.1-.71-.28-1.03zM16 21h1.5c.76 0 1.450-.43 1.79-1.11L20.74 17H16v-2l-4 4 4 4v-2zm-6-4H5.7l-.84 1.41c-.3.5-.32 1.12-.06 1.65.28.57.87.94 1.52.94H10v-4zm-3.88-2.65 1.73 1.04L6.48 9.9 1 11.27l1.7 1.02-.41.69c-.35.59-.38 1.31-.07 1.92l1.63 3.26 2.27-3.81zm10.9-9.21-1.3-2.17C15.35 2.37 14.7 2 14 2h-3.53l3.12 5.2-1.72 1.03 5.49 1.37 1.37-5.49-1.71 1.03z\"/>".Replace("1.450-.43", "1.45-.43"));
                    toolbar.AddComponentParameter(24, "title", "Refresh");
                    toolbar.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshLog));
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<MudIconButton>(27);
                    // Stop is enabled only while live and start only while not, so live mode is
                    // switched by one button at a time.
                    toolbar.AddComponentParameter(28, "Disabled", !logLive);
                    toolbar.AddComponentParameter(29, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 6h12v12H6z\"/>");
                    toolbar.AddComponentParameter(30, "title", "Stop Live Refresh");
                    toolbar.AddComponentParameter(31, "Color", Color.Error);
                    toolbar.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DisableLogAutoRefresh));
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<MudIconButton>(34);
                    toolbar.AddComponentParameter(35, "Disabled", logLive);
                    toolbar.AddComponentParameter(36, "Icon", "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M22,10v8h-2v-8H22z M20,20v2h2v-2H20z M18,17.29C16.53,18.95,14.39,20,12,20c-4.41,0-8-3.59-8-8c0-4.41,3.59-8,8-8v9 l7.55-7.55C17.72,3.34,15.02,2,12,2C6.48,2,2,6.48,2,12c0,5.52,4.48,10,10,10c2.25,0,4.33-0.74,6-2V17.29z\"/>");
                    toolbar.AddComponentParameter(37, "title", "Start Live Refresh");
                    toolbar.AddComponentParameter(38, "Color", Color.Success);
                    toolbar.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EnableLogAutoRefresh));
                    toolbar.CloseComponent();
                }));
                paper.CloseComponent();

                paper.AddMarkupContent(41, "<div><span style=\"display: inline-block; width: 150px;\">Log Date (AEST)</span>\r\n\r\n        <span>Message</span></div>");
                paper.OpenElement(42, "div");
                // column-reverse places the first list item at the bottom of the panel.
                paper.AddAttribute(43, "style", "height: 400px;overflow: auto;display: flex; flex-direction: column-reverse; color:white ; background-color:black");
                foreach (var entry in logEntries)
                {
                    paper.OpenElement(44, "div");
                    paper.OpenElement(45, "span");
                    paper.AddAttribute(46, "style", "display: inline-block; width: 150px;");
                    paper.AddContent(47, $"{entry.LogTime:dd-MM-yy HH:mm:ss.fff}");
                    paper.CloseElement();
                    paper.OpenElement(49, "span");
                    // Colour() is applied per entry so each message gets its own colour.
                    paper.AddAttribute(50, "style", "color:" + entry.Colour());
                    paper.AddContent(51, entry.Message ?? "");
                    paper.CloseElement();
                    paper.CloseElement();
                }
                paper.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

}
