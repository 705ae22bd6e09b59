/*
 * Enforces a fixed table of allowed nomination status moves and runs a follow-up action after each
 * move. The constructor maps each current status to the statuses it may move to, each paired with
 * a post action. UpdateNominationStatusAsync loads the nomination by number, refuses locked
 * nominations and moves not in the table, writes the new status and audit fields, saves, runs the
 * post action, and saves again. Post actions assign an acknowledging trader, start notification
 * processes through the async service, copy nominated figures into purchased ones, refresh the
 * period's volume-weighted average price and advance the lock state from unset to SoftLocked to
 * Locked.
 */
using Common.Enums;
using Common.Exceptions;
using Common.Helpers;
using Common.Interface;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using SendGrid.Helpers.Mail;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing
{
    public class ContractNominationStatusUpdateService : IContractNominationStatusUpdateService
    {
        private readonly InternalContext _context;
        /// <summary>
        /// Keyed by the nomination's current status. Cancelled, Expired, CancelledByVelrania,
        /// FinalOfferSubmitted and TenderRejected have no key, so UpdateNominationStatusAsync
        /// refuses any move away from them.
        /// </summary>
        private readonly Dictionary<NominationStatusEnum, StatusTransitionAction[]> _validStatusTransitions;
        /// <summary>
        /// Read as minutes by ShouldLockNomination through AddMinutes, and also passed to
        /// StartNominationNotificationProcessAsync when a soft lock starts.
        /// </summary>
        private const int SoftLockedDuration = 2;
        private readonly IAsyncService _asyncService;


        public ContractNominationStatusUpdateService(InternalContext internalContext)
        {
            _context = internalContext;
            _asyncService = _context.AsyncService;
            // Each entry pairs a target status with the method run after the new status is saved.
            // The methods are bound to this instance, so they use this service's context and async
            // service.
            _validStatusTransitions = new Dictionary<NominationStatusEnum, StatusTransitionAction[]>
            {
                {
                    NominationStatusEnum.AwaitingTrader,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.Cancelled,
                            UpdateToCancelledStatusPostActionAsync)
                    }
                },
                {
                    NominationStatusEnum.AwaitingVelrania,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.Acknowledged,
                            UpdateToAcknowledgedActionAsync),
                        new StatusTransitionAction(
                            NominationStatusEnum.Cancelled,
                            UpdateToCancelledStatusPostActionAsync)
                    }
                },
                // The moves the nomination screen's buttons (acknowledge a submitted buy order, review,
                // accept, reject) and the offer members (a counter offer, the customer's answer to it) make.
                {
                    NominationStatusEnum.Submitted,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.Acknowledged,
                            UpdateToAcknowledgedActionAsync),
                        new StatusTransitionAction(
                            NominationStatusEnum.Cancelled,
                            UpdateToCancelledStatusPostActionAsync)
                    }
                },
                {
                    NominationStatusEnum.ReviewInProgress,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.Accepted,
                            null),
                        new StatusTransitionAction(
                            NominationStatusEnum.Declined,
                            UpdateNominationStatusToEndStatusesPostActionAsync),
                        new StatusTransitionAction(
                            NominationStatusEnum.SubmittedCounterOfferMade,
                            null)
                    }
                },
                {
                    NominationStatusEnum.SubmittedCounterOfferMade,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.FinalOfferSubmitted,
                            null),
                        new StatusTransitionAction(
                            NominationStatusEnum.TenderRejected,
                            null)
                    }
                },
                {
                    NominationStatusEnum.Acknowledged,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.ReviewInProgress,
                            null),
                        new StatusTransitionAction(
                            NominationStatusEnum.Accepted,
                            null),
                        new StatusTransitionAction(
                            NominationStatusEnum.Cancelled,
                            UpdateToCancelledStatusPostActionAsync)
                    }
                },
                {
                    NominationStatusEnum.Accepted,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.Approved,
                            UpdateToAcceptedStatusPostActionAsync),
                        new StatusTransitionAction(
                            NominationStatusEnum.Declined,
                            UpdateNominationStatusToEndStatusesPostActionAsync),
                        new StatusTransitionAction(
                            NominationStatusEnum.AutoAcceptedMarker,
                            UpdateNominationStatusToEndStatusesPostActionAsync),
                        new StatusTransitionAction(
                            NominationStatusEnum.CancelledByVelraniaMarker,
                            null)
                    }
                },
                {
                    NominationStatusEnum.Approved,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.Declined,
                            UpdateNominationStatusToEndStatusesPostActionAsync),
                    }
                },
                {
                    NominationStatusEnum.Declined,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.Approved,
                            UpdateToAcceptedStatusPostActionAsync),
                    }
                },
                {
                    NominationStatusEnum.AutoAcceptedMarker,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.Accepted,
                            null),
                    }
                },
                {
                    NominationStatusEnum.CancelledByVelraniaMarker,
                    new[]
                    {
                        new StatusTransitionAction(
                            NominationStatusEnum.Accepted,
                            null),
                        new StatusTransitionAction(
                            NominationStatusEnum.Expired,
                            null),
                        new StatusTransitionAction(
                            NominationStatusEnum.CancelledByVelrania,
                            null),
                    }
                }
            };
        }

        /// <summary>
        /// Sets the trader to the current login if none is set, then loads the period's volume and
        /// its Approved nominations. If their purchased volume reaches the period volume, it emails
        /// those traders the averages and applies the lock rules. Example: approved 60 at 10 and 40
        /// at 20 against volume 100 gives 100 &gt;= 100, weighted sum 600 + 800 = 1400, total 100,
        /// average 14 and a plain average of (10 + 20) / 2 = 15.
        /// </summary>
        private async Task UpdateStatusToAcceptedPostAction(ContractNomination nomination)
        {
            nomination.TraderLoginId ??= _context.EntityLogin.LoginId;

            var purchaseContractPeriodDetails = await _context.CoreRepo.PurchaseContractPeriods.Items
                .Include(n => n.ProductPeriod)
                .Where(n => n.PurchaseContractPeriodId == nomination.PurchaseContractPeriodId)
                .Select(n => new
                {
                    n.Volume,
                    n.ProductPeriod.PeriodCode,
                    n.ProductPeriod.PeriodName
                }).FirstOrDefaultAsync();

            // Read from the database, so this reflects only Approved nominations already saved,
            // not unsaved changes to the nomination passed in.
            var approvedNominations = await _context.CoreRepo.ContractNominations.Items
                .Where(n =>
                    n.PurchaseContractPeriodId == nomination.PurchaseContractPeriodId &&
                    n.NominationStatusId == NominationStatusEnum.Approved)
                .Include(n => n.TraderLogin)
                .Select(n => new
                {
                    n.PurchasedVolume,
                    n.PurchasedPrice,
                    Email = n.TraderLogin.Email
                }).ToListAsync();

            // Nominations with no purchased volume add nothing to this total.
            var volume = approvedNominations.Sum(n => n.PurchasedVolume);
            if (volume >= purchaseContractPeriodDetails.Volume)
            {
                // calculating avg pricing
                var weightedSum = approvedNominations.Sum(n => (n.PurchasedPrice ?? 0) * (n.PurchasedVolume ?? 0));
                // A nomination with no purchased volume adds 0 to the weighted sum above but 1 to
                // this divisor.
                var totalQuantity = approvedNominations.Sum(n => n.PurchasedVolume ?? 1);
                var average = weightedSum / totalQuantity;

                // send email

                var finalRate = approvedNominations.Average(n => n.PurchasedPrice ?? 0);


                var model = new ITemplateService.PpTranchFullVolumeTemplate()
                {
                    PpTranchName = purchaseContractPeriodDetails.PeriodName,
                    State = purchaseContractPeriodDetails.PeriodCode,
                    PriceAvg = average,
                    FinalBillingRate = finalRate
                };
                // The template and the email service are both chosen by the current org's code.
                var emailBody = _context.TemplateService.PpTranchFullVolumeHtml(_context.EntityOrg.OrgCode, model);

                var emailService = _context.EmailServiceFactory.Create(_context.EntityOrg.OrgCode);

                // Nominations whose trader has no email are left out of the recipients.
                var emailTos = approvedNominations.Where(n => !string.IsNullOrWhiteSpace(n.Email)).Select(n => new EmailAddress(n.Email, "")).Distinct().ToList();
                // Sender, subject and BCC come from the org's settings keyed by org code; the
                // current login's email and name go in the last argument.
                await emailService.SendEmail(_context.Settings.Org[_context.EntityOrg.OrgCode].FromEmail,
                                       emailTos,
                                       _context.Settings.Org[_context.EntityOrg.OrgCode].PpTranchFullVolume,
                                       emailBody,
                                       null,
                                       null,
                                       [_context.Settings.Org[_context.EntityOrg.OrgCode].BccAddress], [new(_context.EntityLogin.Email, _context.EntityLogin.Name)]);

            }

            // The lock rules still run when the volume threshold is not reached.
            await UpdateNominationStatusToEndStatusesPostActionAsync(nomination);
        }

        /// <summary>
        /// Runs on moves to Acknowledged. The assignee set here is not saved by this method; the
        /// second save in UpdateNominationStatusAsync writes it.
        /// </summary>
        private async Task UpdateToAcknowledgedActionAsync(ContractNomination nomination) {
            // make sure AssigneeId is set
            if (!nomination.AssigneeId.HasValue &&
                CheckIfUserIsInGroup(_context.UserItemDto.UserId))
            {
                nomination.AssigneeId = _context.UserItemDto.UserId;
            }

            await _asyncService.StartNominationNotificationProcessAsync(nomination.ContractNominationId);
        }

        /// <summary>
        /// Runs on moves to Approved. The nominated volume and price become the purchased ones and
        /// are saved before the period's average is recalculated. The lock rules are applied last.
        /// </summary>
        public async Task UpdateToAcceptedStatusPostActionAsync(ContractNomination nomination)
        {
            nomination.PurchasedVolume = nomination.NominationVolume;
            nomination.PurchasedPrice = nomination.NominationPrice;

            await _context.CoreRepo.SaveChangesAsync();

            // The period is found through any of its nominations with the same nomination number.
            // If none is found, the average is not updated, but the lock rules still run.
            var purchaseContractPeriod = await _context.CoreRepo.PurchaseContractPeriods.Items
                .Where(x => x.ContractNominations.Any(n => n.NominationNumber == nomination.NominationNumber))
                .FirstOrDefaultAsync();
            if (purchaseContractPeriod != null)
            {
                purchaseContractPeriod.VolumeWeightedAvgPrice =
                    await _context.VolumeWeightedAvgPriceService.CalculateVolumeWeightedAveragePriceAsync(
                        purchaseContractPeriod.PurchaseContractPeriodId);
                await _context.CoreRepo.SaveChangesAsync();
            }

            await UpdateNominationStatusToEndStatusesPostActionAsync(nomination);
        }

        /// <summary>
        /// Example: Accepted to Approved at 10:00 soft-locks with LockedTimeUtc 10:00. Approved to
        /// Declined at 10:01 finds a soft lock, so the soft-lock branch is skipped; 10:01 lies
        /// within 10:00 to 10:02, so the nomination becomes Locked. The same move at 10:05 leaves
        /// it SoftLocked.
        /// </summary>
        public async Task UpdateNominationStatusToEndStatusesPostActionAsync(ContractNomination nomination)
        {
            // update contract nomination lock state
            if (ShouldSoftLockNomination(nomination))
            {
                // The soft lock and its timestamp are set together; ShouldLockNomination relies on
                // LockedTimeUtc having a value whenever the state is SoftLocked.
                nomination.NominationLockedStatusId = NominationLockedStatusEnum.SoftLocked;
                nomination.LockedTimeUtc = DateTime.UtcNow;
                // Starts a notification process for the nomination with SoftLockedDuration as the
                // second argument.
                await _asyncService.StartNominationNotificationProcessAsync(nomination.ContractNominationId, SoftLockedDuration);
            }
            else if (ShouldLockNomination(nomination))
            {
                nomination.NominationLockedStatusId = NominationLockedStatusEnum.Locked;
            }
        }

        /// <summary>
        /// Notifies only when the nomination has an assignee.
        /// </summary>
        private async Task UpdateToCancelledStatusPostActionAsync(ContractNomination nomination)
        {
            if (nomination.AssigneeId != null)
            {
                await _asyncService.StartNominationNotificationProcessAsync(nomination.ContractNominationId);
            }
        }

        /// <summary>
        /// True only for a soft-locked nomination when now lies between LockedTimeUtc and
        /// LockedTimeUtc plus SoftLockedDuration minutes, both ends included.
        /// </summary>
        private bool ShouldLockNomination(ContractNomination nomination)
        {
            var currentTimeStamp = DateTime.UtcNow;
            if (nomination.NominationLockedStatusId == NominationLockedStatusEnum.SoftLocked)
            {
                if (currentTimeStamp <= nomination.LockedTimeUtc.Value.AddMinutes(SoftLockedDuration) &&
                    currentTimeStamp >= nomination.LockedTimeUtc.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only the first time a nomination reaches Approved, Declined or AutoAcceptedMarker;
        /// any existing lock state, SoftLocked or Locked, makes it false.
        /// </summary>
        private bool ShouldSoftLockNomination(ContractNomination nomination)
        {
            if (nomination.NominationStatusId == NominationStatusEnum.Approved ||
                nomination.NominationStatusId == NominationStatusEnum.Declined ||
                nomination.NominationStatusId == NominationStatusEnum.AutoAcceptedMarker)
            {
                return !nomination.NominationLockedStatusId.HasValue;
            }

            return false;
        }

        /// <summary>
        /// Both a current status with no entry and a target outside its list give the same "Invalid
        /// status transition" error, so callers cannot tell them apart.
        /// </summary>
        public async Task UpdateNominationStatusAsync(UpdateNominationStatusDto updateNominationStatusDto)
        {
            // SingleOrDefaultAsync throws if more than one nomination has this number; none found
            // gives an argument exception naming the number.
            var nomination = await _context.CoreRepo.ContractNominations.Items.SingleOrDefaultAsync(x => x.NominationNumber == updateNominationStatusDto.NominationNumber) ??
                     throw new AlsalioArgumentException("Nomination " + updateNominationStatusDto.NominationNumber + " not found");
            // Locked is final: once set, no status change is accepted, whatever move is asked for.
            if (nomination.NominationLockedStatusId == NominationLockedStatusEnum.Locked)
            {
                throw new AlsalioBadRequestException("The nomination is locked and cannot be changed anymore");
            }
            if (!_validStatusTransitions.TryGetValue(nomination.NominationStatusId, out var validStateChanges))
            {
                throw new AlsalioBadRequestException("Invalid status transition");
            }

            // A request for the nomination's current status is also refused unless that status is
            // listed as its own target, and none is.
            var applicableStatusChange = validStateChanges.FirstOrDefault(x =>
                                             x.NewStatus == updateNominationStatusDto.NewStatus) ??
                                         throw new AlsalioBadRequestException("Invalid status transition");

            //on marker statuses, schedule the follow-up in 1 day
            if(applicableStatusChange.NewStatus == NominationStatusEnum.CancelledByVelraniaMarker ||
                applicableStatusChange.NewStatus == NominationStatusEnum.AutoAcceptedMarker)
            {
                nomination.ScheduleAt = DateTime.UtcNow.AddDays(1);
            }

            // Status and audit fields are written before the post action, so post actions see the
            // new status, for example when ShouldSoftLockNomination checks it.
            nomination.NominationStatusId = applicableStatusChange.NewStatus;
            nomination.ModifiedBy = _context.EntityLogin.LoginId;
            nomination.ModifiedTimeStampUtc = DateTime.UtcNow;

            // The first save stores the new status before the post action runs. The post actions
            // check the approved set and find the period from stored data.
            await _context.CoreRepo.SaveChangesAsync();
            await applicableStatusChange.PostActionAsync.Invoke(nomination);
            // Writes what the post action changed on the nomination, such as the assignee,
            // purchased values and lock state.
            await _context.CoreRepo.SaveChangesAsync();
        }


        /// <summary>
        /// Runs synchronously against the group table; true if any PpTrader group has a membership
        /// for this user.
        /// </summary>
        private bool CheckIfUserIsInGroup(int userId)
        {
            return _context.CoreRepo.Groups.Items.Where(x =>
                x.GroupTypeId == GroupTypeEnum.PpTrader &&
                x.Memberships.Any(x => x.UserId == userId)).Any();
        }
    }
}
