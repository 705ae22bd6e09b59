namespace BraroLio.Portal.Model.Constants;

/// <summary>
/// Resource paths are built from parent constants, so renaming a parent moves every child path with
/// it.
/// </summary>
public static class ResourceName
{
    /// <summary>
    /// Platform-level resources live under "/core".
    /// </summary>
    public static class Core
    {
        /// <summary>
        /// This parent prefixes every Core path, for example "/core/org".
        /// </summary>
        public const string CoreParent = "/core";
        public const string CoreOrg = CoreParent + "/org";
        public const string CoreLogins = CoreParent + "/logins";
        public const string CoreResources = CoreParent + "/resources";
        public const string CoreEvent = CoreParent + "/event";
        public const string CoreReplication = CoreParent + "/replication";
        public const string CoreMarket = CoreParent + "/market";
        public const string CoreProduct = CoreParent + "/product";
        public const string CoreProductPeriod = CoreParent + "/productPeriod";
    }

    /// <summary>
    /// Organisation-scoped resources live under "/org".
    /// </summary>
    public static class Org
    {
        /// <summary>
        /// Every Org path builds on this prefix, for example OrgAccount is "/org/account".
        /// </summary>
        public const string OrgParent = "/org";
        public const string OrgAccount = OrgParent + "/account";
        public const string OrgFile = OrgParent + "/file";
        public const string OrgFinance = OrgParent + "/finance";
        public const string OrgHome = OrgParent + "/home";
        public const string OrgLabel = OrgParent + "/label";
        public const string OrgNote = OrgParent + "/note";
        public const string OrgReport = OrgParent + "/report";
        public const string OrgSettlements = OrgParent + "/settlement";
        public const string OrgSite = OrgParent + "/site";
        public const string OrgUsage = OrgParent + "/usage";
        public const string OrgDocument = OrgParent + "/document";
        public const string OrgCustomers = OrgParent + "/customers";
        /// <summary>
        /// This path nests under OrgSettlements, which is "/org/settlement".
        /// </summary>
        public const string OrgSettlementExport = OrgParent + "/settlement/export";
        public const string OrgGroup = OrgParent + "/group";
        public const string OrgUser = OrgParent + "/user";
        public const string OrgInvitation = OrgParent + "/invitation";
        public const string OrgEvent = OrgParent + "/event";
        public const string OrgAlert = OrgParent + "/alert";

        /// <summary>
        /// Node resource name for the TALDAZA of the organisation represented by the current logged in user.
        /// </summary>
        public const string TALDAZA = OrgParent + "/taldaza";

        /// <summary>
        /// Node resource name for the TALDAZA Distributors of the organisation represented by the current logged in user.
        /// </summary>
        public const string TaldazaDistributor = OrgParent + "/taldaza/distributor";

        /// <summary>
        /// Node resource name for the TALDAZA Invoice of the organisation represented by the current logged in user.
        /// </summary>
        public const string TaldazaInvoice = OrgParent + "/taldaza/invoice";

        /// <summary>
        /// Node resource name for the TALDAZA Remittance of the organisation represented by the current logged in user.
        /// </summary>
        public const string TaldazaRemittance = OrgParent + "/taldaza/invoice/remittance";

        /// <summary>
        /// Node resource name for the TALDAZA Disputes of the organisation represented by the current logged in user.
        /// </summary>
        public const string TaldazaDispute = OrgParent + "/taldaza/invoice/taldazaDispute";

        /// <summary>
        /// Node resource name for the Progressive Purchasing of the organisation represented by the current logged in user.
        /// </summary>
        public const string OrgPp = OrgParent + "/pp";

        /// <summary>
        /// Node resource name for the Progressive Purchasing Home of the organisation represented by the current logged in user.
        /// </summary>
        public const string OrgPpHome = OrgParent + "/pp/home";

        /// <summary>
        /// Node resource name for the Progressive Purchasing purchase groups of the organisation represented by the current logged in user.
        /// </summary>
        public const string OrgPpGroups = OrgParent + "/pp/purchase_groups";

        /// <summary>
        /// Node resource name for the Progressive Purchasing agreements of the organisation represented by the current logged in user.
        /// </summary>
        public const string OrgPpAgreements = OrgParent + "/pp/agreements";

        /// <summary>
        /// Node resource name for the Progressive Purchasing purchase contract of the organisation represented by the current logged in user.
        /// </summary>
        public const string OrgPpPurchaseContractPeriod = OrgParent + "/pp/purchaseContractPeriod";

        /// <summary>
        /// Node resource name for the Progressive Purchasing trader nomination of the organisation represented by the current logged in user.
        /// </summary>
        public const string OrgPpTradeNomination = OrgParent + "/pp/trader_nominations";

        /// <summary>
        /// Node resource name for the Progressive Purchasing retail margin of the organisation represented by the current logged in user.
        /// </summary>
        public const string OrgPpRetailMargin = OrgParent + "/pp/retailmargin";
        /// <summary>
        /// These paths continue under "/org/pp"; the swap path nests under the purchase contract
        /// period path.
        /// </summary>
        public const string OrgPpComment = OrgParent + "/pp/comments";
        public const string OrgPpHistory = OrgParent + "/pp/history";
        /// <summary>
        /// The result is "/org/pp/purchaseContractPeriod/purchaseSwap".
        /// </summary>
        public const string OrgPpPurchaseSwap = OrgParent + "/pp/purchaseContractPeriod/purchaseSwap";
    }
}
