/*
 * Renders a MudForm whose content comes from three optional sources: a header bound to
 * HeaderParameters, either a set of tabs or a single content fragment, and a row of buttons
 * filtered by permission. When Error is true, an AlsalioErrorMessage showing ErrorMessage is
 * rendered instead. Before each render, OnParametersSetAsync stamps HasPermission on every button.
 * BuildRenderTree then reads that flag to decide which buttons appear. The inner MudForm is
 * captured into Form, and IsValid, Validate and ResetValidation act on that captured instance.
 * Error, ErrorMessage and HeaderParameters each raise their matching Changed callback whenever the
 * stored value changes, so they support two-way binding.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using MudBlazor;
using System.Threading.Tasks;
using BraroLio.Portal.Controls.GeneralControls;
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Client.Components.UI.AlsalioForm.FormHeader;
using BraroLio.Portal.Client.ViewModel.General;

namespace BraroLio.Portal.Client.Components.UI.AlsalioForm
{
    [Authorize]
    public class AlsalioForm : AlsalioComponentBase
    {
        /// <summary>
        /// Starts as a fresh instance, so the header renders even when no HeaderParameters are
        /// supplied. It is skipped only if a caller explicitly passes null.
        /// </summary>
        private AlsalioFormHeaderparams _headerParameters = new AlsalioFormHeaderparams();
        private bool _error;
        private string _errorMessage = string.Empty;

        [Parameter] [Category(CategoryTypes.Form.Behavior)] public RenderFragment AlsalioFromComponent { get; set; }
        /// <summary>
        /// The Changed callback fires only when the reference differs. Assigning the same instance
        /// after mutating it raises no notification. The callback's task is started but not
        /// awaited.
        /// </summary>
        [Parameter] [Required(ErrorMessage = "Header Parameters Required.")] public AlsalioFormHeaderparams HeaderParameters { get => _headerParameters; set { if (_headerParameters != value) { _headerParameters = value; HeaderParametersChanged.InvokeAsync(value); } } }
        [Parameter] public EventCallback<AlsalioFormHeaderparams> HeaderParametersChanged { get; set; }
        [Parameter] public List<TabView> TabView { get; set; } = new List<TabView>();
        [Parameter] public List<AlsalioButtonParameter> Buttons { get; set; }
        [Parameter] public EventCallback OnSubmit { get; set; }
        [Parameter] public EventCallback OnCancel { get; set; }
        [Parameter] public EventCallback OnTabChangeCallback { get; set; }
        [Parameter] public EventCallback<bool> ErrorChanged { get; set; }
        [Parameter] public EventCallback<string> ErrorMessageChanged { get; set; }
        /// <summary>
        /// Raises ErrorChanged only on an actual flip, for example false to true. Re-assigning the
        /// same value stays silent. Setting this switches BuildRenderTree between the form and the
        /// error message.
        /// </summary>
        [Parameter] public bool Error { get => _error; set { if (_error != value) { _error = value; ErrorChanged.InvokeAsync(value); } } }
        [Parameter] public string ErrorMessage { get => _errorMessage; set { if (_errorMessage != value) { _errorMessage = value; ErrorMessageChanged.InvokeAsync(value); } } }
        [Parameter] [Category(CategoryTypes.Form.ValidatedData)] public object DataModel { get; set; }
        [Parameter] public string SubmitButtonLabel { get; set; } = "Submit";
        [Parameter] public string CancelButtonLabel { get; set; } = "Cancel";
        [Parameter] public string OnFailMessage { get; set; }
        [Parameter] public string OnSuccessMessage { get; set; }
        [Parameter] public bool IsFormInvalid { get; set; }
        [Parameter] public MudForm Form { get; set; }
        [Parameter] public bool ActivateTabView { get; set; } = false;
        [Parameter] public bool DisableTab { get; set; } = false;
        [Parameter] public bool DisableForm { get; set; } = false;
        /// <summary>
        /// Reads the MudForm captured during a render that took the non-error branch. Until such a
        /// render has happened, and unless a caller supplies Form, it is null, and IsValid,
        /// Validate and ResetValidation cannot be used.
        /// </summary>
        public bool IsValid => Form.IsValid;

        private async Task HandleSubmit()
        {
            await OnSubmit.InvokeAsync();
        }

        private async Task HandleCancel()
        {
            await OnCancel.InvokeAsync();
        }

        /// <summary>
        /// Bound to MudTabs OnPreviewInteraction. The args are neither read nor modified, so each
        /// tab interaction simply notifies OnTabChangeCallback with no payload.
        /// </summary>
        private async Task HandlePreviewInteraction(TabInteractionEventArgs args)
        {
            await OnTabChangeCallback.InvokeAsync();
        }

        public async Task Validate()
        {
            await Form.Validate();
        }

        public void ResetValidation()
        {
            Form.ResetValidation();
        }

        /// <summary>
        /// Runs on every parameter update, not just the first. The permission flags are therefore
        /// recomputed whenever the parent re-renders with a new or changed Buttons list. That
        /// always happens before BuildRenderTree reads them.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (Buttons != null)
            { 
                foreach (AlsalioButtonParameter button in Buttons)
                {
                    // A button with no Permission is always shown. Otherwise the base component's
                    // HasPermission result for that permission decides, and each check is awaited
                    // in turn.
                    button.HasPermission = button.Permission == null ? true : await HasPermission(button.Permission);
                }
            }

            await base.OnParametersSetAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Only one branch is ever rendered. The form and its buttons disappear entirely while
            // Error is true, and the error message is emitted only after that branch is skipped.
            if (!Error)
            {
                builder.OpenComponent<MudForm>(0);
                builder.AddAttribute(1, "Class", "pa-2");
                builder.AddAttribute(2, "Disabled", DisableForm);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(formBuilder =>
                {
                    if (HeaderParameters != null)
                    {
                        formBuilder.OpenComponent<AlsalioFormHeader>(4);
                        formBuilder.AddAttribute(5, "Parameters", HeaderParameters);
                        // The header reports edits back through this callback. The callback routes
                        // them into the HeaderParameters setter, which in turn notifies the parent
                        // through HeaderParametersChanged.
                        formBuilder.AddAttribute(6, "ParametersChanged", EventCallback.Factory.Create<AlsalioFormHeaderparams>(this, value => HeaderParameters = value));
                        formBuilder.CloseComponent();
                    }

                    // Tabs appear only when ActivateTabView is on and TabView is not null. In
                    // every other case the single AlsalioFromComponent content appears.
                    if (ActivateTabView && TabView != null)
                    {
                        formBuilder.OpenComponent<MudTabs>(7);
                        formBuilder.AddAttribute(8, "OnPreviewInteraction", new Func<TabInteractionEventArgs, Task>(args => HandlePreviewInteraction(args)));
                        formBuilder.AddAttribute(9, "Elevation", 0);
                        formBuilder.AddAttribute(10, "ApplyEffectsToContainer", true);
                        formBuilder.AddAttribute(11, "SliderColor", Color.Primary);
                        formBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(tabsBuilder =>
                        {
                            // Sequence numbers 13 to 19 are constant literals reused on every loop
                            // pass, as Blazor diffing requires. Each TabView becomes one panel
                            // whose Disabled, Text and body come from that entry.
                            foreach (TabView tab in TabView)
                            {
                                tabsBuilder.OpenComponent<MudTabPanel>(13);
                                tabsBuilder.AddAttribute(14, "Disabled", tab.DisableTab);
                                tabsBuilder.AddAttribute(15, "Text", tab.Label);
                                tabsBuilder.AddAttribute(16, "Style", "text-transform: none;");
                                tabsBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(panelBuilder =>
                                {
                                    panelBuilder.OpenElement(18, "div");
                                    panelBuilder.AddContent(19, tab.Component);
                                    panelBuilder.CloseElement();
                                }));
                                tabsBuilder.CloseComponent();
                            }
                        }));
                        formBuilder.CloseComponent();
                    }
                    else
                    {
                        formBuilder.OpenElement(20, "div");
                        formBuilder.AddAttribute(21, "class", "mb-5");
                        formBuilder.AddContent(22, AlsalioFromComponent);
                        formBuilder.CloseElement();
                    }

                    if (Buttons != null)
                    {
                        formBuilder.OpenElement(23, "div");
                        formBuilder.AddAttribute(24, "style", "padding-bottom: 10px");
                        foreach (AlsalioButtonParameter button in Buttons)
                        {
                            // Uses the flag set in OnParametersSetAsync. A button whose permission
                            // check returned false produces no markup at all.
                            if (button.HasPermission)
                            {
                                formBuilder.OpenComponent<MudButton>(25);
                                formBuilder.AddAttribute(26, "Disabled", DisableForm);
                                // A button without OnClickAsync still gets a handler, which
                                // completes immediately. This means clicks on it never throw.
                                formBuilder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => button.OnClickAsync?.Invoke() ?? Task.CompletedTask));
                                formBuilder.AddAttribute(28, "Variant", Variant.Filled);
                                formBuilder.AddAttribute(29, "Color", button.Color);
                                formBuilder.AddAttribute(30, "Size", Size.Small);
                                formBuilder.AddAttribute(31, "Style", "margin: 5px");
                                formBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(33, button.ButtonText)));
                                formBuilder.CloseComponent();
                            }
                        }
                        formBuilder.CloseElement();
                    }

                    formBuilder.OpenComponent<MudSpacer>(34);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<MudSpacer>(35);
                    formBuilder.CloseComponent();
                }));
                // Stores the rendered MudForm so that the public validation members can reach it
                // after the render.
                builder.AddComponentReferenceCapture(36, value => Form = (MudForm)value);
                builder.CloseComponent();
                // Returns early so that the error-message component below is not emitted alongside
                // the form.
                return;
            }

            builder.OpenComponent<AlsalioErrorMessage>(37);
            builder.AddAttribute(38, "Message", ErrorMessage);
            builder.AddAttribute(39, "Visible", true);
            builder.CloseComponent();
        }
    }
}
