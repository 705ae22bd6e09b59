/*
 * Collects authorisation details for a case and hands them to the parent's callback. The form
 * model is the case view model's own AuthFormModel, so edits land there directly. On submit, the
 * current time and user name are stamped first, and the callback runs only if the form is valid.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;
using static BraroLio.Settlements.FrontEnd.Pages.Case.CaseViewModel;
namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents
{
    [Authorize]
    public partial class CaseAuthorisation : ComponentBase
    {
        private AuthForm _model = new ();
        private MudForm _form = new ();
        private string[] _errors = [];
        private bool _success;

        [Parameter, EditorRequired]
        public Case.CaseViewModel Model { get; set; } = null!;
        [Parameter, EditorRequired]
        public Func<AuthForm, Task> OnSubmit { get; set; } = null!;

        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;

        protected override void OnParametersSet()
        {
            // This runs on every parameter update, replacing the initial empty model with the view
            // model's instance.
            _model = Model.AuthFormModel;
        }

        private async Task OnFormSubmit()
        {
            // These stamps are written to the shared model even when validation then fails.
            _model.AuthorisedDate = DateTime.Now;
            var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
            // This stays null when the user has no identity.
            _model.AuthorisedUserName = authState.User.Identity?.Name;
            if (_form.IsValid)
                await OnSubmit.Invoke(_model);
        }
    }
}
