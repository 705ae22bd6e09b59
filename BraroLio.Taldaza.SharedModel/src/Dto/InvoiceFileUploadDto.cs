/*
 * Carries one uploaded invoice file with its name and where it came from. The validator rejects a
 * request that lacks a file or a non-blank file name.
 */
using FluentValidation;
using Microsoft.AspNetCore.Http;

using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class InvoiceFileUploadDto
    {
        public string? FileName { get; set; }

        public IFormFile? File { get; set; }

        /// <summary>
        /// Defaults to UserUpload when the caller does not set a source.
        /// </summary>
        public eTaldazaFileUploadSource Source { get; set; } = eTaldazaFileUploadSource.UserUpload;
    }

    public class InvoiceFileUploadDtoValidator : AbstractValidator<InvoiceFileUploadDto>
    {
        public InvoiceFileUploadDtoValidator()
        {
            // NotEmpty fails for null, an empty string or whitespace only.
            RuleFor(x => x.FileName).NotEmpty();
            RuleFor(x => x.File).NotNull();
            RuleFor(x => x.Source).NotNull();
        }
    }
}
