/*
 * Validates a partial file update with FluentValidation, where nearly every rule is guarded by
 * When so it runs only for a field that is supplied (non-null string or nullable with HasValue).
 * Null fields pass, and OrgUserName and OrgUserId may not be given together.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
	public class FileUpdateDtoValidator : AbstractValidator<PortalFileUpdateDto>
	{
		public FileUpdateDtoValidator()
		{
			// A non-null empty string fails NotEmpty, so "" is rejected while null is accepted;
			// Matches then applies the shared codename pattern.
			RuleFor(x => x.OrgUserName).NotEmpty().MaximumLength(50).Matches(Constants.Options.CodenameValidation)
				.When(x => x.OrgUserName != null);

			// Fails only when both identifiers are present; with OrgUserId null the When guard
			// skips the rule.
			RuleFor(x => x.OrgUserName).Null().When(x => x.OrgUserId != null)
				.WithMessage("You cannot specify both OrgUserId and OrgUserName");

			RuleFor(x => x.OrgUserId).NotEmpty().MaximumLength(50).Matches(Constants.Options.CodenameValidation)
				.When(x => x.OrgUserId != null);

			RuleFor(x => x.FileName).NotEmpty().MaximumLength(255).When(x => x.FileName != null);

			RuleFor(x => x.Container).NotEmpty().MaximumLength(255).When(x => x.Container != null);

			RuleFor(x => x.Location).NotEmpty().MaximumLength(255).When(x => x.Location != null);

			RuleFor(x => x.ProcessReport).NotEmpty().MaximumLength(255).When(x => x.ProcessReport != null);

			RuleFor(x => x.Format).NotEmpty().MaximumLength(255).When(x => x.Format != null);

			RuleFor(x => x.ContentType).NotEmpty().MaximumLength(255).When(x => x.ContentType != null);

			// IsInEnum rejects a number cast to the enum that is not a defined member, e.g.
			// (FileStatus)999.
			RuleFor(x => x.Status).IsInEnum().When(x => x.Status.HasValue);

			RuleFor(x => x.StatusText).NotEmpty().MaximumLength(255).When(x => x.StatusText != null);

			RuleFor(x => x.LastStatusUpdateUtc).LessThanOrEqualTo(DateTime.MaxValue).When(x => x.LastStatusUpdateUtc.HasValue);

			RuleFor(x => x.Direction).IsInEnum().When(x => x.Direction.HasValue);

			// A row count must be zero or more, so -1 fails.
			RuleFor(x => x.Rows).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.Rows.HasValue);
			
			RuleFor(x => x.RowsProcessed).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.RowsProcessed.HasValue);
			
			RuleFor(x => x.RowsInError).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.RowsInError.HasValue);

			RuleFor(x => x.Error).NotEmpty().MaximumLength(255).When(x => x.Error != null);

			RuleFor(x => x.FileRequestType).NotEmpty().MaximumLength(255).When(x => x.FileRequestType != null);
			
			RuleFor(x => x.FileRequestParametersJson).NotEmpty().MaximumLength(255).When(x => x.FileRequestParametersJson != null);

			RuleFor(x => x.FileRequestAsyncRef).NotEmpty().MaximumLength(255).When(x => x.FileRequestAsyncRef != null);

		}
	}
}
