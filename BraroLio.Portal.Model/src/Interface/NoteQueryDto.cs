/*
 * Defines note query filters by entity type, entity refs and a created-date range, with a
 * validator that adds no rules.
 */
using System.Collections.Generic;
using FluentValidation;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface
{
    public class NoteQueryDto : QueryRequest
    {
        public string? EntityType { get; set; }
        public List<string>? EntityRefList { get; set; }
        public DateTime? FromCreatedDate { get; set; }
        public DateTime? ToCreatedDate { get; set; }
    }

    public class NoteQueryDtoValidator : AbstractValidator<NoteQueryDto>
    {
        public NoteQueryDtoValidator()
        {
        }
    }
}
