/*
 * Maps invitation DTOs to list and detail view models and builds invitation grid queries. The
 * detail mapping converts UTC timestamps to local time, reduces customer and account collections
 * to their codes and numbers, and asks GetInvitationDetailStatusText for a one-line status.
 * ToInvitationQueryDto differs from the other grid queries: it falls back to sorting by
 * InvitationId and treats any direction except Ascending as descending.
 */
using MudBlazor;
using System;
using System.Linq;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Client.ViewModel.Invitation;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions
{
    public static class ClientInvitationDtoExtension
    {
        /// <summary>
        /// convert <see cref="InvitationDataDto"/> to <see cref="InvitationDetailViewModel"/>
        /// </summary>
        /// <param name="invitationDto"></param>
        /// <returns></returns>
        public static InvitationDetailViewModel ToInvitationDetailViewModel(this InvitationDataDto invitationDto)
        {          
            // Name falls back to an empty string when Email is null. Email goes through
            // AsUniqueListNoSpace, and Groups goes through AsUniqueList with the separators ",;|".
            // Customers and Accounts keep only each entry's CustomerCode or AccountNumber, in
            // their original order. Accepted stays null when AcceptedUtc has no value.
            return new InvitationDetailViewModel
            {
                Name = invitationDto.Email ?? "",
                InvitationId = invitationDto.InvitationId,
                UserId = invitationDto.UserId,
                CreatingUserIdentifier = invitationDto.CreatingUserIdentifier,
                CreatingUserName = invitationDto.CreatingUserName ?? string.Empty,
                OrgId = invitationDto.OrgId,
                OrgCode = invitationDto.OrgCode ?? string.Empty,
                Role = invitationDto.Role ,
                Email = invitationDto.Email.AsUniqueListNoSpace(),
                Groups = invitationDto.Groups.AsUniqueList(",;|"),
                Customers = invitationDto.Customers.Select(n => n.CustomerCode).ToList(),
                Accounts = invitationDto.Accounts.Select(n => n.AccountNumber).ToList(),
                Token = invitationDto.Token,
                Link = invitationDto.Link,
                Created = invitationDto.CreatedUtc.ToLocalTime(),
                Expires = invitationDto.ExpiresUtc.ToLocalTime(),
                Accepted = invitationDto.AcceptedUtc?.ToLocalTime(),
                IsAccepted = invitationDto.IsAccepted,
                IsRejected = invitationDto.IsRejected,
                ReadOnly = invitationDto.ReadOnly,
                StatusHelperText = GetInvitationDetailStatusText(invitationDto),
            };
        }

        private static string GetInvitationDetailStatusText(InvitationDataDto invitationDto)
        {
            // Checks run in order: an accepted invitation with a recorded time comes first, a
            // rejected one then gives an empty text, and expiry comes last. An invitation flagged
            // accepted but with no AcceptedUtc falls through to the later checks.
            if(invitationDto != null && invitationDto.IsAccepted && invitationDto.AcceptedUtc.HasValue)
            {
                return "Accepted on " + (invitationDto.AcceptedUtc?.ToLocalTime().ToDateTimeString("dd MMM yyyy HH:mm") ?? string.Empty);
            }
            if(invitationDto.IsRejected)
            {
               return string.Empty;
            }
            // Expiry is compared with the current UTC time before any conversion. A past
            // ExpiresUtc reads "Expired on …" and a future one reads "Expires on …", both shown in
            // local time as dd MMM yyyy HH:mm.
            if(invitationDto.ExpiresUtc < DateTime.UtcNow) 
            { 
                return "Expired on " + (invitationDto.ExpiresUtc.ToLocalTime().ToDateTimeString("dd MMM yyyy HH:mm") ?? string.Empty);
            }
            return "Expires on " + (invitationDto.ExpiresUtc.ToLocalTime().ToDateTimeString("dd MMM yyyy HH:mm") ?? string.Empty);
        }

        /// <summary>
        /// convert <see cref="List{AlsalioGridPageFilterItemViewModel}"/> to <see cref="InvitationQueryDto"/>
        /// </summary>
        /// <param name="filterItems"></param>
        /// <returns></returns>
        public static InvitationQueryDto ToInvitationQueryDto(this List<ViewModel.General.AlsalioGridPageFilterItemViewModel>? filterItems, TableState state)
        {
            // The default label is written back into the caller's TableState, so that state reads
            // SortLabel "InvitationId" after this call.
            if(string.IsNullOrWhiteSpace(state.SortLabel)) 
            {
                state.SortLabel = "InvitationId";
            }

            // Only an explicit Ascending gives ASC; Descending and no direction both give DESC, so
            // an unsorted table asks for "InvitationId DESC". Page 0 gives PageNum 1.
            InvitationQueryDto invitationQueryDto = new()
            {
                PageNum = state.Page + 1,
                PageSize = state.PageSize,
                OrderBy = state.SortDirection == SortDirection.Ascending ?
                       $"{state.SortLabel} ASC" :
                       $"{state.SortLabel} DESC"
            };

            // filter null or no filter, return query without filters
            if (filterItems == null || filterItems.Count == 0)
            {
                return invitationQueryDto;
            }

            // search
            var s = filterItems.FirstOrDefault(f => f.Type == "search");
            // Only the first "search" item is used.
            if (s != null)
            {
                invitationQueryDto.Search = s.ToSingleLine();
            }

            return invitationQueryDto;
        }

        /// <summary>
        /// convert <see cref="InvitationItemDto"/> to <see cref="InvitationViewModel"/>
        /// </summary>
        /// <param name="invitationItemDto"></param>
        /// <returns></returns>
        public static InvitationViewModel ToInvitationViewModel(this InvitationItemDto invitationItemDto)
        {

            // Unlike the detail mapping, this one keeps the timestamps in UTC and copies Email
            // unchanged.
            return new InvitationViewModel
            {
                InvitationId = invitationItemDto.InvitationId,
                UserId = invitationItemDto.UserId,
                OrgId = invitationItemDto.OrgId,
                OrgCode = invitationItemDto.OrgCode,
                Email = invitationItemDto.Email,
                Token = invitationItemDto.Token,
                ExpiresUtc = invitationItemDto.ExpiresUtc,
                AcceptedUtc = invitationItemDto.AcceptedUtc,
                IsAccepted = invitationItemDto.IsAccepted,
                IsRejected = invitationItemDto.IsRejected,
                Status = invitationItemDto.Status,
                Role = invitationItemDto.Role,
                CreatedUtc = invitationItemDto.CreatedUtc
            };
        }
    }
}
