/*
 * Extends QueryRequest with an optional list of line item ids and an optional string-to-string map
 * of line identifiers.
 */
using FluentValidation;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class TaldazaInvoiceLineItemQueryDto : QueryRequest
    {
        public List<int>? LineItemIds { get; set; }
        public Dictionary<string, string>? InvoiceLineIdentifiers { get; set; }
    }


}
