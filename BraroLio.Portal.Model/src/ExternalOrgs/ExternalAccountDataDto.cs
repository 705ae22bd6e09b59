using BraroLio.Portal.Model.Interface;


namespace BraroLio.Portal.Model.ExternalOrgs
{
    /// <summary>
    /// External Account data structure.
    /// </summary>
    public class ExternalAccountDataDto : IExternalCustomerDataDto
    {
        /// <summary>
        /// Internal Account ID. For eVelrania this is the CIS AccountId.
        /// </summary>
        public int AccountId { get; set; }

        /// <summary>
        /// Holds the account number used to find the account in the external system.
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// The account Name
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// The site code for this account. If the account is a billing account, this may be null.
        /// </summary>
        public string SiteCode { get; set; }

        /// <summary>
        /// The AccountId of the parent account. If null this account is a top level account.
        /// </summary>
        public int? ParentAccountId { get; set; } = null;

        /// <summary>
        /// Site address (1st line)
        /// </summary>
        public string SiteAddressLine { get; set; }

        /// <summary>
        /// Site address (2nd line)
        /// </summary>
        public string SiteAddressLine2 { get; set; }

        /// <summary>
        /// Site address (3rd line)
        /// </summary>
        public string SiteAddressLine3 { get; set; }

        /// <summary>
        /// Site address State (e.g. SA)
        /// </summary>
        public string SiteAddressState { get; set; }

        /// <summary>
        /// Site address Postcode (e.g. 5000)
        /// </summary>
        public string SiteAddressPostCode { get; set; }

        /// <summary>
        /// Site address Suburb (e.g. ADELAIDE)
        /// </summary>
        public string SiteAddressSuburb { get; set; }

        /// <summary>
        /// Site address Country (e.g. Australia))
        /// </summary>
        public string SiteAddressCountry { get; set; }

        /// <summary>
        /// Site nicname
        /// </summary>
        public string SiteNickName { get; set; }

        /// <summary>
        /// AbnAcn
        /// </summary>
        public string AbnAcn { get; set; }

        /// <summary>
        /// Business Name
        /// </summary>
        public string BusinessName { get; set; }

        /// <summary>
        /// Billing addressee
        /// </summary>
        public string BillingAddressee { get; set; }

        /// <summary>
        /// Billing Address line
        /// </summary>
        public string BillingAddressLine { get; set; }

        /// <summary>
        /// Billing address (2nd line)
        /// </summary>
        public string BillingAddressLine2 { get; set; }

        /// <summary>
        /// Billing address (3rd line)
        /// </summary>
        public string BillingAddressLine3 { get; set; }

        /// <summary>
        /// Billing suburb
        /// </summary>
        public string BillingSuburbOrPlaceOrLocality { get; set; }

        /// <summary>
        /// Billing State
        /// </summary>
        public string BillingStateOrTerritory { get; set; }

        /// <summary>
        /// Billing postcode
        /// </summary>
        public string BillingPostcode { get; set; }

        /// <summary>
        /// Billing Country
        /// </summary>
        public string BillingCountry { get; set; }

        /// <summary>
        /// Actual Start Date
        /// </summary>
        public DateTime ActualStartDate { get; set; }

        /// <summary>
        /// Actual End Date
        /// </summary>
        public DateTime ActualEndDate { get; set; }

        /// <summary>
        /// Contracted Consumption
        /// </summary>
        public decimal? ContractedConsumption { get; set; } = null!;

        /// <summary>
        /// Previous Invoice Amount
        /// </summary>
        public decimal? PreviousInvoiceAmount { get; set; } = null!;

        /// <summary>
        /// Last Invoice Amount
        /// </summary>
        public decimal? LastInvoiceAmount { get; set; } = null!;

        /// <summary>
        /// Last Invoice date.
        /// </summary>
        public DateTime? LastInvoiceDate { get; set; } = null!;

        /// <summary>
        /// Total Account Balance including the current invoice.
        /// </summary>
        public decimal? AccountBalance { get; set; } = null!;

        public DateTime? DueDate { get; set; } = null!;

        /// <summary>
        /// The balance currently over due.
        /// </summary>
        public decimal? AccountBalanceOverDue { get; set; } = null!;

        /// <summary>
        /// The number of child accounts.
        /// </summary>
        public int ChildAccountCount { get; set; } = 0;

        /// <summary>
        /// IsBilling and IsClosed feed Active. A billing account that has a site code is active
        /// even when it is closed.
        /// </summary>
        public bool IsBilling { get; set; }

        public bool IsClosed { get; set; }

        /// <summary>
        /// Worked out again on every read from DateTime.Now (local time), so the same object can go
        /// from active to inactive as time passes. Nothing is stored.
        /// </summary>
        public bool Active
        {
            get
            {
                // Exact, case-sensitive match. A Pending Closure account is active whatever its
                // site code, dates or balance.
                if (AccountStatus == "Pending Closure")
                {
                    return true;
                }
                else if (!string.IsNullOrWhiteSpace(SiteCode))
                {
                    // Billing takes precedence over IsClosed and over the end-date windows below.
                    if (IsBilling)
                    {
                        return true;
                    }
                    else if (
                            IsClosed
                            && ActualEndDate > DateTime.Now.AddDays(-7))
                    {
                        // A closed site account stays active for 7 days after ActualEndDate. For
                        // example, one that ended 3 days ago is active; one that ended 10 days ago
                        // moves on to the balance check.
                        return true;
                    }
                    else if (
                            IsClosed
                            && AccountBalance != 0
                            && ActualEndDate > DateTime.Now.AddMonths(-6)
                    )
                    {
                        // A closed account with a balance stays active for 6 months after
                        // ActualEndDate. A null AccountBalance also passes the != 0 test, so an
                        // unknown balance keeps it active too. A zero balance that ended 10 days
                        // ago is inactive.
                        return true;
                    }

                    // Any other site account is active exactly when it is not closed.
                    return !IsClosed;
                }
                else if (ChildAccountCount > 0)
                {
                    // With no site code, a parent account is active only while it has at least one
                    // child account.
                    return true;
                }
                // Reached with no site code, no children and a status other than Pending Closure.
                return false;
            }
        }

        /// <summary>
        /// These string fields default to empty rather than null.
        /// </summary>
        public string CustomerNumber { get; set; } = string.Empty;

        public string CustomerName { get; set; } = string.Empty;

        /// <summary>
        /// eVelrania - Customer Id
        /// </summary>  
        public int CustomerId { get; set; } = 0;

        /// <summary>
        /// A flag to indicate that this account should be consolidated with its parent. The account shouldn't be displayed independently
        /// </summary>
        public bool ConsolidateToParent { get; set; }

        /// <summary>
        /// eVelrania - Account Status
        /// </summary>  
        public string AccountStatus { get; set; } = string.Empty;
    }
}
