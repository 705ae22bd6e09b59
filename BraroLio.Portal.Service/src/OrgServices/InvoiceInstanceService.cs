/*
 * Loads one invoice of the current organisation as a DTO with its payments, files, labels and
 * latest note, then checks the linked account before returning it. The constructor fixes the
 * invoice number, and DataAsync matches it together with the organisation code from the shared
 * internal context. After the invoice is found, ValidateInvoiceAsync looks up the account's path
 * in the same organisation and passes it to the view check inherited from the base service.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.OrgServices.Base;
using BraroLio.Common.Exceptions;
using BraroLio.Common;
using System.IO;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Enums;
using System.Security.AccessControl;

namespace BraroLio.Portal.Service.OrgServices
{
    public partial class InvoiceInstanceService : AccountCustomerBaseService, IInvoiceInstance
    {
        /// <summary>
        /// Set once by the constructor; every lookup in DataAsync matches on this value.
        /// </summary>
        private string _invoiceNumber;
        public InvoiceInstanceService(string invoiceNumber, InternalContext internalContext) :
            base(internalContext)
        {

            _invoiceNumber = invoiceNumber;;
        }


        public async Task<InvoiceDataDto> DataAsync()
        {
            // Filtering on both invoice number and organisation code keeps an invoice with the
            // same number in another organisation out of the result. Notes holds only the newest
            // linked note by CreatedDate, or null when there are none, and Payments keeps only
            // allocations that carry a PaymentId.
            var query = await _internalContext.CoreRepo.Invoices.Items.Where(n => n.InvoiceNumber == this._invoiceNumber && n.Org.OrgCode == this._internalContext.EntityOrg.OrgCode).Select(n => new InvoiceDataDto()
            {
                AccountNumber = n.Account.AccountNumber,
                InvoiceNumber =  n.InvoiceNumber,
                AccountId = n.AccountId,
                SiteCode = n.SiteRef,
                PeriodFromDate = n.PeriodFromDate,
                PeriodToDate = n.PeriodToDate,
                IssueDate = n.IssueDate,
                Total = n.Total,
                Outstanding = n.Outstanding,
                DueDate = n.DueDate,
                OverDue = n.Overdue,
                Notes = n.NoteLinks.Select(z => new NoteTransactionDto()
                {
                    NoteId = z.NoteId,
                    HtmlContent = z.Note.HtmlContent,
                    CreatedDate = z.Note.CreatedDate
                }).OrderByDescending(z => z.CreatedDate).FirstOrDefault(),

                Payments = n.AllocationInvoices.Where(m => m.PaymentId.HasValue).Select(m => new InvoicePaymentDto()
                {
                    PaymentId = m.Payment.PaymentId,
                    PaymentNumber = m.Payment.PaymentName,
                    PaymentDate = m.Payment.EffectiveDate,
                    Amount = m.Payment.Amount
                }).ToList(),

                Files = n.FileLinks.Select(m => new PortalFileLinkItemDto()
                {
                    FileName = m.File.FileName,

                    DownloadToken = m.File.DownloadToken,
                    Type = m.FileType,
                }).ToList(),

                Labels = n.LabelLinks.Select(m => new LabelItemDto()
                {
                    LabelName = m.Label.LabelName,
                    LabelColor = m.Label.Colour,
                    LabelDescription = m.Label.LabelDescription
                }).ToList()


        }).FirstOrDefaultAsync();

            // Null here means no invoice with this number exists in the current organisation.
            if (query == null)
            {
                throw new AlsalioNotFoundException($"Could not find invoice {this._invoiceNumber}");
            }

            // The account check runs only after the invoice is found, so a missing invoice is
            // reported before any account error.
            await ValidateInvoiceAsync(query.AccountNumber);
            return query;

        }

        /// <summary>
        /// When the account number is null, empty or whitespace, nothing is checked and the method
        /// returns at once.
        /// </summary>
        private async Task ValidateInvoiceAsync(string accountNumber)
        {

            if (!string.IsNullOrWhiteSpace(accountNumber))
            {
                // The account is matched within the current organisation, in the same way as the
                // invoice.
                string accountPath = await _internalContext.CoreRepo.Accounts.Items.Where(n => n.AccountNumber == accountNumber && n.Org.OrgCode == this._internalContext.EntityOrg.OrgCode)
                    .Select(n => n.Path).FirstOrDefaultAsync();

                // A missing account and an account with a blank path both end in the same
                // not-found error.
                if (string.IsNullOrWhiteSpace(accountPath))
                {
                    throw new AlsalioNotFoundException($"Could not find account {accountNumber}");
                }

                // The view check runs for every user who is not both admin and owner; a user who
                // is admin but not owner still goes through it.
                if (!this._internalContext.UserItemDto.IsAdmin || !this._internalContext.UserItemDto.IsOwner)
                    this.IsUserAbleToViewAccount( accountPath);
            }
        }

        public Task<InvoiceDataDto> UpdateAsync(InvoiceUpdateDto item) => throw new NotImplementedException();
        public Task DeleteAsync() => throw new NotImplementedException();
        public Task<Stream> DownloadAsync() => throw new NotImplementedException();
        public Task<List<InvoiceLineItemDto>> GetInvoiceLineItemsAsync() => throw new NotImplementedException();
        public Task<InvoiceRelatedDiagramDto> GetInvoiceRelatedDiagramAsync() => throw new NotImplementedException();
    }
}
