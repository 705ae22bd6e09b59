/*
 * Tracks the status of a nomination from New at 1 through review, acceptance, rejection, counter
 * offers and expiry, with later states up to Completed at 31.
 */
using System;
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums.ProgressivePurchasing
{
    /// <summary>
    /// Starts at 1 and later members count up; descriptions give display text, which for the
    /// counter offer members differs in word order from the names.
    /// </summary>
    public enum NominationStatusEnum
    {
        [Description("New")] New = 1,
        /// <summary>
        /// Each alias repeats its target's Description, so both names give the same display text,
        /// while the next new member continues from the target: Submitted is 2.
        /// </summary>
        [Description("New")] Draft = New,
        [Description("Submitted")] Submitted,
        [Description("Submitted")] Requested = Submitted,
        [Description("Acknowledged")] Acknowledged,
        [Description("Review In Progress")] ReviewInProgress,
        [Description("Review In Progress")] InReview = ReviewInProgress,
        [Description("Review In Progress")] NominationReviewInProgress = ReviewInProgress,
        [Description("Partially Accepted")] PartiallyAccepted,
        [Description("Accepted")] Accepted,
        [Description("Accepted")] FullAcceptanceMade = Accepted,
        [Description("Rejected")] Rejected,
        [Description("Rejected")] Declined = Rejected,
        [Description("Expired - No trader response")] ExpiredNoTraderResponse,
        /// <summary>
        /// Counter offer states run from 9 to 11, with CounterOffered sharing 10; Cancelled follows
        /// at 12.
        /// </summary>
        [Description("Counter offer Rejected")] RejectedCounterOfferMade,
        [Description("Counter offer Submitted")] SubmittedCounterOfferMade,
        [Description("Counter offer Submitted")] CounterOffered = SubmittedCounterOfferMade,
        [Description("Counter offer Accepted")] AcceptedCounterOfferMade,
        [Description("Cancelled")] Cancelled,
        [Description("Expired - No customer response")] ExpiredNoCustomerResponse,
        /// <summary>
        /// From Recommendation at 14 onward, members carry no Description attribute, so any display
        /// text read from that attribute is absent for them.
        /// </summary>
        Recommendation,
        Ready,
        Pending,
        Approved,
        Expired,
        Forced,
        AwaitingTrader,
        AwaitingVelrania,
        AutoAcceptedMarker,
        CancelledByVelrania,
        CancelledByVelraniaMarker,
        OfferSubmitted,
        FinalOfferSubmitted,
        TenderRejected,
        Substituted,
        PartiallyPurchased,
        Purchased,
        Completed,
    }
}
