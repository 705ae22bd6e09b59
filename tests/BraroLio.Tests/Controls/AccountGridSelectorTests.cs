/*
 * Renders the account grid selector with bUnit inside the Task<OrgService> cascade, built over an
 * ApiRecorder proxy. Every API call the selector makes lands in one list with its arguments. The
 * tests then read the last account query from that list, or check the markup for the load-more
 * button. The label test renders the filter list on its own and checks that a search resets
 * paging. ApiRecorder answers each call by the return type of the method.
 */
using System.Reflection;
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Label;
using Security = BraroLio.Portal.ClientSecurityService.ClientSecurityService;

namespace BraroLio.Tests.Controls;

public class AccountGridSelectorTests
{
    [Fact]
    public async Task Search_accounts_sends_the_typed_search_as_the_account_query()
    {
        await using var ctx = new BunitContext();
        // Every proxy the recorder hands out shares this list, so calls made through chained
        // services are recorded here too.
        var calls = new List<(string Method, object?[]? Args)>();
        // With no answer function, each task returns an empty instance of its result type.
        var cut = RenderSelector(ctx, ApiRecorder.Create<IService>(calls));

        // The user types once the first load is over: its account request, and the search field's reset
        // 200 ms after the first render.
        cut.WaitForAssertion(() => Assert.Contains(calls, c => c.Args?.FirstOrDefault() is AccountQueryDto), TimeSpan.FromSeconds(10));
        // Waiting 300 ms outlasts the 200 ms reset, so the typed text is not cleared afterwards.
        await Task.Delay(300);
        // The first input is taken to be the search field.
        cut.FindAll("input")[0].Change("north");
        cut.FindAll("button").First(b => b.TextContent.Contains("Search accounts")).Click();

        cut.WaitForAssertion(() =>
        {
            // The first load also sent an account query, so only the last ListAsync query is
            // checked.
            var query = calls.Where(c => c.Method == "ListAsync").Select(c => c.Args?.FirstOrDefault()).OfType<AccountQueryDto>().Last();
            Assert.Equal("north", query.Search);
            Assert.Equal(1, query.PageNum);
            // A null label list counts as empty.
            Assert.Empty(query.Labels ?? []);
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_changed_search_hides_load_more_of_the_shown_accounts()
    {
        await using var ctx = new BunitContext();
        // One account of two: a second page is there to load.
        var api = ApiRecorder.Create<IService>([], type => type == typeof(QueryResult<AccountItemDto>)
            ? new QueryResult<AccountItemDto> { PageNum = 1, PageSize = 1, TotalCount = 2, Items = [new AccountItemDto { AccountNumber = "A1" }] }
            : null);
        // The initial search "south" makes the first load fetch that search's accounts.
        var cut = RenderSelector(ctx, api, s => s.Add(g => g.InitialSearch, "south"));

        // A total of 2 with a page size of 1 leaves a second page, so "Load more" is shown.
        cut.WaitForAssertion(() => Assert.Contains("Load more", cut.Markup), TimeSpan.FromSeconds(10));
        await Task.Delay(300);
        // It is still there after the reset delay, so only the changed text can hide it.
        Assert.Contains("Load more", cut.Markup);
        // The text changes but no search is run.
        cut.FindAll("input")[0].Change("north");

        // Page two of "north" would be added to the rows of "south": the user searches again first.
        cut.WaitForAssertion(() => Assert.DoesNotContain("Load more", cut.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_search_typed_on_a_later_page_of_the_label_list_shows_its_first_matches()
    {
        await using var ctx = new BunitContext();
        // Loose mode lets unplanned JS interop calls return defaults instead of failing the
        // render.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        // The labels are "Tariff 1" to "Tariff 15".
        var labels = Enumerable.Range(1, 15).Select(i => new LabelViewModel { LabelName = $"Tariff {i}" }).ToList();
        var cut = ctx.Render<AlsalioFilterList<LabelViewModel>>(p => p
            .Add(l => l.Items, labels).Add(l => l.SearchFields, ["LabelName"])
            .Add(l => l.ItemTemplate, label => $"<p>{label.LabelName}</p>"));

        // With five rows per page, page three holds Tariff 11 to 15.
        cut.FindAll("button").First(b => b.TextContent.Trim() == "3").Click();
        Assert.Contains("Tariff 11", cut.Markup);
        // Seven labels match: two pages, the first of which holds Tariff 1 and 10 to 13.
        var search = cut.FindComponent<MudTextField<string>>().Instance;
        // The search is raised through the field's ValueChanged, as typing would. It is lower
        // case, so the matches ignore case.
        await cut.InvokeAsync(() => search.ValueChanged.InvokeAsync("tariff 1"));

        // The list goes back to page one of the matches. Staying on page three would show nothing,
        // because the seven matches fill only two pages.
        Assert.Equal(["Tariff 1", "Tariff 10", "Tariff 11", "Tariff 12", "Tariff 13"], cut.FindAll("p").Select(p => p.TextContent));
    }

    /// <summary>The selector inside the org service cascade the portal's pages give it, over the given API.</summary>
    private static IRenderedComponent<CascadingValue<Task<OrgService>>> RenderSelector(BunitContext ctx, IService api,
        Action<ComponentParameterCollectionBuilder<AlsalioAccountGridSelector>>? parameters = null)
    {
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        // The portal service gets the recorder as its API, a fresh memory cache, and a new
        // security service.
        var portal = new AlsalioPortalService(new TenantConfig(), ctx.Services.GetRequiredService<NavigationManager>(),
            api, new MemoryCache(new MemoryCacheOptions()), new Security());
        // The org "ORG" gets an empty user and a principal with no claims.
        var org = new OrgService("ORG", new UserDataDto(), portal, new ClaimsPrincipal(), new Security());

        // MudBlazor needs a popover provider in the render tree for components that open popovers.
        ctx.Render<MudPopoverProvider>();
        // The selector is rendered as the child content, with the caller's parameters added to it.
        return ctx.Render<CascadingValue<Task<OrgService>>>(p => p
            .Add(c => c.Value, Task.FromResult(org))
            .AddChildContent(parameters ?? (_ => { })));
    }
}

/// <summary>
/// Test fake of the portal API: records every call; interfaces answer with further recorders,
/// tasks with the given answer for their result type, else an empty result.
/// </summary>
public class ApiRecorder : DispatchProxy
{
    /// <summary>
    /// DispatchProxy makes its instances through a parameterless constructor, so these fields are
    /// set after creation by the private Create.
    /// </summary>
    private List<(string Method, object?[]? Args)> _calls = [];
    private Func<Type, object?>? _answer;

    public static T Create<T>(List<(string, object?[]?)> calls, Func<Type, object?>? answer = null) => (T)Create(typeof(T), calls, answer);

    private static object Create(Type type, List<(string, object?[]?)> calls, Func<Type, object?>? answer)
    {
        // The created object implements type and routes each call to Invoke.
        var proxy = (ApiRecorder)DispatchProxy.Create(type, typeof(ApiRecorder));
        proxy._calls = calls;
        proxy._answer = answer;
        return proxy;
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        // Every call is recorded before anything is returned.
        _calls.Add((method!.Name, args));
        var type = method.ReturnType;
        // A plain Task completes at once.
        if (type == typeof(Task)) return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
        {
            // The answer function is tried first for the task's result type. Its null falls back
            // to Empty; in the load-more test, only QueryResult<AccountItemDto> gets a set answer.
            var result = _answer?.Invoke(type.GetGenericArguments()[0]) ?? Empty(type.GetGenericArguments()[0]);
            // Task.FromResult is made generic by reflection because the result type is known only
            // at run time.
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, [result]);
        }
        // A non-task return, such as an indexer returning a service interface, gets another
        // recorder, so chained calls keep recording.
        return Empty(type);
    }

    /// <summary>
    /// An interface gets a new recorder sharing the list and answer. A value type or a type with a
    /// parameterless constructor gets a new instance. Anything else gets null.
    /// </summary>
    private object? Empty(Type type) =>
        type.IsInterface ? Create(type, _calls, _answer)
        : type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
}
