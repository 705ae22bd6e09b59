/*
 * Creates or edits one distributor record for an organisation, with the page built from
 * hand-written render tree code instead of markup. OnParametersSetAsync gets a per-org service
 * from the factory, then either starts from an empty DTO and form model or calls LoadDistributor,
 * which copies the fetched DTO into the form model. Field edits are written straight into _model,
 * and MudForm checks each field through the nested FluentValidation validator. Save validates,
 * creates or updates through the service, stores the returned DTO and reports the result by
 * snackbar or by the header error message. Cancel either clears the stored DTO or reloads the
 * record from the service.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using FluentValidation;
using Severity = MudBlazor.Severity;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.FrontEnd.Pages;

/// <summary>
/// The ":int" constraint means only a numeric id matches the first route. The "New" route carries
/// no id, and the code treats a DistributorId of 0 as a record that has not been created yet.
/// </summary>
[Route("/Org/{OrgCode}/Taldaza/Distributors/{DistributorId:int}")]
[Route("/Org/{OrgCode}/Taldaza/Distributors/New")]
public class DistributorPage : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ITaldazaServiceFactory ServiceFactory { get; set; } = default!;
    /// <summary>
    /// Zero means "new record". Save also sets this after a successful create, so later saves take
    /// the update path.
    /// </summary>
    [Parameter] public int DistributorId { get; set; } = 0;
    [Parameter] public string OrgCode { get; set; } = string.Empty;

    /// <summary>
    /// Replaced by the reference captured when the form renders. Save calls Validate and reads
    /// IsValid on whatever instance this holds.
    /// </summary>
    private MudForm _form = new MudForm();
    private DistributorFormModel _model = new DistributorFormModel();
    /// <summary>
    /// Supplies the per-field validation function passed to MudForm, not whole-model validation.
    /// </summary>
    private DistributorFormModelValidator _validator = new DistributorFormModelValidator();
    /// <summary>
    /// Filled by the catch blocks in Save and LoadDistributor. The header error component is
    /// visible only while this is non-empty.
    /// </summary>
    private string _errorMessage = string.Empty;
    /// <summary>
    /// Holds the last DTO received from the service. Its DistributorId being non-zero drives the
    /// title and lets Cancel tell a saved record from an unsaved one.
    /// </summary>
    private DistributorDataDto _distributor { get; set; } = new DistributorDataDto();
    /// <summary>
    /// Assigned only when OrgCode is non-empty.
    /// </summary>
    private ITaldazaService _taldazaService = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Everything sits inside AlsalioSecurePage, which is given the org, the "/org/taldaza" resource
        // and Read permission. The sequence numbers are fixed literals so render diffs stay
        // stable, and each must stay unique within its builder.
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddComponentParameter(1, "Org", OrgCode);
        builder.AddComponentParameter(2, "Resource", "/org/taldaza");
        builder.AddComponentParameter(3, "Permission", Permission.Read);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(secure =>
        {
            secure.OpenComponent<AlsalioPage>(5);
            // Uses the stored DTO, not the route parameter. For example, id 12 with code "ABC"
            // gives "Distributor ABC", and id 0 gives "New Distributor". After a create the title
            // switches as soon as the returned DTO is stored.
            secure.AddComponentParameter(6, "Title", _distributor.DistributorId != 0 ? "Distributor " + _distributor.DistributorCode : "New Distributor");
            secure.AddComponentParameter(7, "MinHeight", "70vh");
            secure.AddComponentParameter(8, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<AlsalioErrorMessage>(9);
                header.AddComponentParameter(10, "Message", _errorMessage);
                header.AddComponentParameter(11, "Size", AlsalioErrorMessage.ErrorSize.Small);
                header.AddComponentParameter(12, "Visible", !string.IsNullOrEmpty(_errorMessage));
                header.CloseComponent();
            }));
            secure.AddComponentParameter(13, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudGrid>(14);
                content.AddComponentParameter(15, "Justify", Justify.Center);
                content.AddComponentParameter(16, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(17);
                    grid.AddComponentParameter(18, "xs", 12);
                    grid.AddComponentParameter(19, "sm", 6);
                    grid.AddComponentParameter(20, "lg", 4);
                    grid.AddComponentParameter(21, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudPaper>(22);
                        item.AddComponentParameter(23, "Elevation", 2);
                        item.AddComponentParameter(24, "Class", "pa-3");
                        item.AddComponentParameter(25, "ChildContent", (RenderFragment)(paper =>
                        {
                            paper.OpenComponent<MudForm>(26);
                            paper.AddComponentParameter(27, "Model", _model);
                            // MudForm calls this with the model and a property name for each field
                            // that declares a For expression, and shows the returned messages
                            // under that field.
                            paper.AddComponentParameter(28, "Validation", _validator.ValidateValue);
                            paper.AddComponentParameter(29, "ValidationDelay", 0);
                            // The method group matches RenderFragment's signature, so
                            // BuildFormContent renders the form body directly.
                            paper.AddComponentParameter(30, "ChildContent", (RenderFragment)BuildFormContent);
                            // Sequence 118 lies outside the 26–30 range used elsewhere in this
                            // builder, which keeps it unique.
                            paper.AddComponentReferenceCapture(118, reference => _form = (MudForm)reference);
                            paper.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                content.CloseComponent();
            }));
            secure.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder form)
    {
        form.OpenComponent<MudTextField<string>>(31);
        // The For expression is what lets MudForm know the property name, here "Name", that it
        // passes to ValidateValue.
        form.AddComponentParameter(32, "For", (Expression<Func<string>>)(() => _model.Name));
        form.AddComponentParameter(33, "Label", "Distributor Name");
        form.AddComponentParameter(34, "Immediate", true);
        form.AddComponentParameter(35, "MaxLength", 255);
        form.AddComponentParameter(36, "Value", _model.Name);
        // Immediate makes each keystroke raise ValueChanged, so _model is always current when Save
        // reads it.
        form.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _model.Name = value));
        form.CloseComponent();

        form.OpenComponent<MudTextField<string>>(39);
        form.AddComponentParameter(40, "Label", "Code");
        form.AddComponentParameter(41, "For", (Expression<Func<string>>)(() => _model.DistributorCode));
        form.AddComponentParameter(42, "Immediate", true);
        form.AddComponentParameter(43, "MaxLength", 10);
        form.AddComponentParameter(44, "Value", _model.DistributorCode);
        form.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _model.DistributorCode = value));
        form.CloseComponent();

        form.OpenComponent<MudSelect<int>>(47);
        form.AddComponentParameter(48, "Dense", true);
        // The initial 9999 is the model's "nothing chosen" value, which the validator rejects
        // until the user picks an item.
        form.AddComponentParameter(49, "For", (Expression<Func<int>>)(() => _model.JurisdictionId));
        form.AddComponentParameter(50, "Label", "Jurisdiction");
        form.AddComponentParameter(51, "Variant", Variant.Text);
        form.AddComponentParameter(52, "Value", _model.JurisdictionId);
        form.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => _model.JurisdictionId = value));
        form.AddComponentParameter(54, "ChildContent", (RenderFragment)(select =>
        {
            // One item per enum member. The item value is the member cast to int, and the label is
            // its ToString text through AddContent. The sequence numbers repeat on each pass, as
            // loops in Razor do.
            foreach (var jurisdiction in Enum.GetValues(typeof(eTaldazaJurisdictionCode)))
            {
                select.OpenComponent<MudSelectItem<int>>(55);
                // Save casts this int back to eTaldazaJurisdictionCode, so an item value
                // round-trips to the same member.
                select.AddComponentParameter(56, "Value", (int)jurisdiction);
                select.AddComponentParameter(57, "ChildContent", (RenderFragment)(option => option.AddContent(58, jurisdiction)));
                select.CloseComponent();
            }
        }));
        form.CloseComponent();

        form.OpenComponent<MudTextField<string>>(60);
        form.AddComponentParameter(61, "Label", "ABN");
        form.AddComponentParameter(62, "Margin", Margin.Dense);
        form.AddComponentParameter(63, "Variant", Variant.Outlined);
        form.AddComponentParameter(64, "Class", "my-6");
        form.AddComponentParameter(65, "For", (Expression<Func<string>>)(() => _model.ABN));
        form.AddComponentParameter(66, "Immediate", true);
        form.AddComponentParameter(67, "MaxLength", 14);
        form.AddComponentParameter(68, "Value", _model.ABN);
        form.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _model.ABN = value));
        form.CloseComponent();

        form.OpenComponent<MudTextField<string>>(71);
        form.AddComponentParameter(72, "Label", "Description");
        form.AddComponentParameter(73, "Lines", 3);
        form.AddComponentParameter(74, "Margin", Margin.Dense);
        form.AddComponentParameter(75, "Variant", Variant.Outlined);
        form.AddComponentParameter(76, "Class", "my-6");
        form.AddComponentParameter(77, "For", (Expression<Func<string>>)(() => _model.Description));
        form.AddComponentParameter(78, "Immediate", true);
        form.AddComponentParameter(79, "MaxLength", 255);
        form.AddComponentParameter(80, "Value", _model.Description);
        form.AddComponentParameter(81, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _model.Description = value));
        form.CloseComponent();

        form.OpenComponent<MudTooltip>(83);
        form.AddComponentParameter(84, "Text", "If set to 'True' System may send transactions automatically");
        form.AddComponentParameter(85, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<MudSwitch<bool>>(86);
            tooltip.AddComponentParameter(87, "Color", Color.Primary);
            tooltip.AddComponentParameter(88, "Label", "Allow Outbound Transaction");
            // Switches have no For expression, so the form validator is never asked about these
            // two flags.
            tooltip.AddComponentParameter(89, "Value", _model.AllowOutboundTransaction);
            tooltip.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _model.AllowOutboundTransaction = value));
            tooltip.CloseComponent();
        }));
        form.CloseComponent();

        form.OpenComponent<MudTooltip>(92);
        form.AddComponentParameter(93, "Text", "Approval required for all outbound transactions, System may not send the transaction without approval");
        form.AddComponentParameter(94, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<MudSwitch<bool>>(95);
            tooltip.AddComponentParameter(96, "Color", Color.Primary);
            tooltip.AddComponentParameter(97, "Label", "Transaction Approval Required");
            tooltip.AddComponentParameter(98, "Value", _model.TransactionPreApprovalRequired);
            tooltip.AddComponentParameter(99, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _model.TransactionPreApprovalRequired = value));
            tooltip.CloseComponent();
        }));
        form.CloseComponent();

        form.OpenComponent<MudStack>(101);
        form.AddComponentParameter(102, "Row", true);
        form.AddComponentParameter(103, "Class", "my-4");
        form.AddComponentParameter(104, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudButton>(105);
            stack.AddComponentParameter(106, "Color", Color.Primary);
            // Creating the callback with this as receiver makes the page re-render after Save's
            // task finishes, which is how the snackbar outcome and error message appear.
            stack.AddComponentParameter(107, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            stack.AddComponentParameter(108, "Variant", Variant.Filled);
            // Reads the DistributorId parameter, so after a create the label changes to "Save
            // Changes" once Save assigns the new id.
            stack.AddComponentParameter(109, "ChildContent", (RenderFragment)(button => button.AddContent(110, DistributorId == 0 ? "Create New" : "Save Changes")));
            stack.CloseComponent();

            stack.OpenComponent<MudButton>(112);
            stack.AddComponentParameter(113, "Color", Color.Error);
            stack.AddComponentParameter(114, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            stack.AddComponentParameter(115, "Variant", Variant.Filled);
            stack.AddComponentParameter(116, "ChildContent", (RenderFragment)(button => button.AddContent(117, "Cancel")));
            stack.CloseComponent();
        }));
        form.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    { 
        // With no OrgCode only a snackbar is shown and _taldazaService stays unassigned, so a later
        // load or save fails and is caught by its try block.
        if (string.IsNullOrEmpty(OrgCode))
            Snackbar.Add("Invalid Org selected", Severity.Error);
        else
            _taldazaService = ServiceFactory.CreateService(OrgCode);
        
        // The DTO and _model are both reset, so values from an earlier record do not stay on the
        // form when switching to a new record.
        if(DistributorId == 0)
        {
            _distributor = new DistributorDataDto();
            _model = new DistributorFormModel();
        }
        else  
            await LoadDistributor();
        // Runs after the record is loaded or reset, so the model is ready before the base
        // lifecycle continues.
        await base.OnParametersSetAsync();
    }

    private async Task Cancel()
    {
        // A stored DTO with id 0 means nothing was ever saved, so the page goes back to the blank
        // state. Otherwise the record is reloaded and LoadDistributor rebuilds _model, discarding
        // unsaved edits.
        if(_distributor.DistributorId == 0)
        {
            DistributorId = 0;
            _distributor = new DistributorDataDto();
        }
        else
            await LoadDistributor();
    }

    private async Task Save()
    {
        // Runs ValidateValue for every field. When anything fails, MudForm shows the messages and
        // Save does nothing more.
        await _form.Validate();
        if(_form.IsValid)
        {
            try
            {
                // Creates only when neither the stored DTO nor the parameter has an id. After a
                // create both are set, so a second click updates rather than creating a duplicate.
                if(_distributor.DistributorId == 0 && DistributorId == 0)
                {
                    var dto = new DistributorCreateDto
                    {
                        JurisdictionId = (eTaldazaJurisdictionCode)_model.JurisdictionId,
                        Description = _model.Description,
                        DistributorCode = _model.DistributorCode,
                        Abn = _model.ABN,
                        AllowOutboundTransaction = _model.AllowOutboundTransaction,
                        Name = _model.Name,
                        TransactionPreApprovalRequired = _model.TransactionPreApprovalRequired
                    };
                    // A second check against the DTO's own validator. ValidateAndThrowAsync throws
                    // a ValidationException, which the catch below turns into the header message
                    // instead of a call to the service.
                    await new DistributorCreateDtoValidator().ValidateAndThrowAsync(dto);
                    // The returned DTO carries the new id, which the next line copies into the
                    // parameter.
                    _distributor = await _taldazaService.Distributor.CreateAsync(dto);
                    DistributorId = _distributor.DistributorId;
                    Snackbar.Add($"{_distributor.DistributorCode} Created Successfully", Severity.Success);
                    // Returning here keeps the create path from falling through into an update.
                    return;
                }
                var updateDto = new DistributorUpdateDto
                {
                    DistributorId = _distributor.DistributorId,
                    JurisdictionId = (eTaldazaJurisdictionCode)_model.JurisdictionId,
                    Description = _model.Description,
                    DistributorCode = _model.DistributorCode,
                    Abn = _model.ABN,
                    AllowOutboundTransaction = _model.AllowOutboundTransaction,
                    Name = _model.Name,
                    TransactionPreApprovalRequired = _model.TransactionPreApprovalRequired
                };
                await new DistributorUpdateDtoValidator().ValidateAndThrowAsync(updateDto);
                // The route id selects the record, while the DTO carries the id of the stored
                // record. For a loaded record these are the same value.
                _distributor = await _taldazaService.Distributor[DistributorId].UpdateAsync(updateDto);
                Snackbar.Add($"{_distributor.DistributorCode} Updated Successfully", Severity.Success);
            }
            catch (Exception e)
            {
                // Validation errors and service errors both end up here and are shown in the page
                // header rather than as a snackbar.
                _errorMessage = e.GetExceptionMessage();
            }
        }
    }

    private async Task LoadDistributor()
    {
        try
        {
            // Any failure leaves both _distributor and _model as they were, and only the error
            // message changes.
            _distributor = await _taldazaService.Distributor[DistributorId].DataAsync();
            _model = new DistributorFormModel
            {
                Name = _distributor.Name,
                ABN = _distributor.Abn,
                DistributorCode = _distributor.DistributorCode,
                Description = _distributor.Description,
                JurisdictionId = (int?)_distributor.JurisdictionId ??9999,
                AllowOutboundTransaction = _distributor.AllowOutboundTransaction,
                TransactionPreApprovalRequired = _distributor.TransactionPreApprovalRequired
            };
        }
        catch (Exception e)
        {
            // Unlike Save, this shows the raw exception message, and it also writes the full
            // exception to the console.
            _errorMessage = e.Message;
            Console.WriteLine(e);
        }
    }

    /// <summary>
    /// Every string starts empty rather than null, so the NotEmpty rules report untouched fields as
    /// required.
    /// </summary>
    private class DistributorFormModel
    {
        public string Name { get; set; } = string.Empty;
        
        public string ABN { get; set; } = string.Empty;
        
        public string DistributorCode { get; set; } = string.Empty;
        
        public string Description { get; set; } = string.Empty;
        
        /// <summary>
        /// 9999 stands for "no jurisdiction chosen" and is the value the validator refuses.
        /// </summary>
        public int JurisdictionId { get; set; } = 9999;
 
        public bool AllowOutboundTransaction { get; set; }
        
        public bool TransactionPreApprovalRequired { get; set; }
    }

    private class DistributorFormModelValidator : AbstractValidator<DistributorFormModel>
    {
        public DistributorFormModelValidator()
        {
            RuleFor(x => x.Name).NotEmpty().WithMessage("Name is required");
            RuleFor(x => x.DistributorCode).NotEmpty().WithMessage("Distributor Code is required");
            RuleFor(x => x.ABN).NotEmpty().WithMessage("ABN is required");
            // The NotEqual rule is what enforces the choice: with the default 9999 the field
            // reports "Jurisdiction is required".
            RuleFor(x => x.JurisdictionId).NotNull().NotEqual(9999).WithMessage("Jurisdiction is required");
        }
        /// <summary>
        /// IncludeProperties restricts validation to the one property MudForm asked about. For
        /// example, an empty ABN yields only "ABN is required", even if Name is also empty. A valid
        /// field yields an empty array, which MudForm treats as no error.
        /// </summary>
        public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
        {
            var result = await ValidateAsync(ValidationContext<DistributorFormModel>.CreateWithOptions((DistributorFormModel)model, x => x.IncludeProperties(propertyName)));
            if (result.IsValid)
                return Array.Empty<string>();
            return result.Errors.Select(e => e.ErrorMessage);
        };
    }
}
