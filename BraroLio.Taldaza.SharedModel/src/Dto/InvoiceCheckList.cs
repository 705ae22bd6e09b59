/*
 * Turns an invoice checklist record into a flat item DTO through an explicit cast. The cast copies
 * every field one for one, except the category id, which becomes text. InvoiceCheckListDto has no
 * members.
 */
using System;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class InvoiceCheckListDto
    {

    }

    public class InvoiceCheckListItemDto
    {
        public int CheckListId { get; set; }

        public int InvoiceSummaryId { get; set; }

        public decimal SortOrder { get; set; }

        public string? Code { get; set; }

        public string? Name { get; set; }

        public bool IsWarningOnly { get; set; }

        public bool IsDisputeRaised { get; set; }

        public string Category { get; set; }

        public eInvoiceCheckListItemStatus CheckStatusId { get; set; }

        public string? Notes { get; set; }

        public DateTime? StartedAtUtc { get; set; }

        public DateTime? EndedAtUtc { get; set; }


        /// <summary>
        /// Copies fields straight from the entity, so the nullable timestamps and notes stay null
        /// when the entity's are null.
        /// </summary>
        public static explicit operator InvoiceCheckListItemDto(InvoiceCheckList item)
        {
            return new InvoiceCheckListItemDto()
            {
                CheckListId = item.CheckListId,
                Category = item.CategoryId.ToString(),
                CheckStatusId = item.CheckStatusId,
                Code = item.Code,
                Name = item.Name,
                EndedAtUtc = item.EndedAtUtc,
                InvoiceSummaryId = item.InvoiceSummaryId,
                Notes = item.Notes,
                IsDisputeRaised = item.IsDisputeRaised,
                StartedAtUtc = item.StartedAtUtc,
                IsWarningOnly=item.IsWarningOnly,
                SortOrder=item.SortOrder,
            };
        }

    }
}
