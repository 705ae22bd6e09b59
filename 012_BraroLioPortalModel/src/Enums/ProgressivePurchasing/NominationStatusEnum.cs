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
        [Description("Submitted")] Submitted,
        [Description("Acknowledged")] Acknowledged,
        [Description("Review In Progress")] ReviewInProgress,
        [Description("Partially Accepted")] PartiallyAccepted,
        [Description("Accepted")] Accepted,
        [Description("Rejected")] Rejected,
        [Description("Expired - No trader response")] ExpiredNoTraderResponse,
        [Description("Counter offer Rejected")] RejectedCounterOfferMade,
        [Description("Counter offer Submitted")] SubmittedCounterOfferMade,
        [Description("Counter offer Accepted")] AcceptedCounterOfferMade,
        [Description("Cancelled")] Cancelled,
        [Description("Expired - No customer response")] ExpiredNoCustomerResponse,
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

        // Names the callers use for the members above.
        Draft = New,
        Requested = Submitted,
        InReview = ReviewInProgress,
        NominationReviewInProgress = ReviewInProgress,
        FullAcceptanceMade = Accepted,
        Declined = Rejected,
        CounterOffered = SubmittedCounterOfferMade,
    }
}
