/*
 * Turns a data-set key into a provider for one account. The indexer checks the key against the
 * names of AccountDataEnum, then switches on it to build the matching provider. Each provider gets
 * the context and account number passed to the constructor.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Service.OrgServices.Data;

namespace BraroLio.Portal.Service.OrgServices.Data
{
    public class AccountDataFactoryService : IDataFactory
    {
        private readonly InternalContext _internalContext;
        private readonly string          _accountNumber;

        public AccountDataFactoryService(InternalContext internalContext, string accountNumber)
        {
            _internalContext = internalContext;
            _accountNumber = accountNumber;
        }

        /// <summary>
        /// This list is rebuilt from Enum.GetValues on every read. Contains matches exactly and is
        /// case-sensitive, so a key that differs only in letter case is rejected.
        /// </summary>
        private static List<string> AccountDataKey
        {
            get
            {
                return Enum.GetValues(typeof(AccountDataEnum)).Cast<AccountDataEnum>()
                           .Select(x => x.ToString()).ToList();
            }
        }

        public IDataProvider this[string key]
        {
            get
            {
                // Names outside the enum give AlsalioNotFoundException rather than reaching the
                // switch.
                if(AccountDataKey.Contains(key) == false)
                {
                    throw new AlsalioNotFoundException($"The implementation for the {key} does not exists");
                }

                // The nameof cases follow the provider class names, so renaming a class changes
                // its key. An enum name with no case here falls through to
                // NotImplementedException. A new provider is created on each lookup.
                return key switch
                {
                    nameof(MonthlyTotalsByTou)                 => new MonthlyTotalsByTou(_internalContext, _accountNumber),
                    nameof(DailyTotalsByQualityWithLastYears)  => new DailyTotalsByQualityWithLastYears(_internalContext, _accountNumber),
                    "InvoiceHistory"                           => new InvoiceHistoryAccountData(_internalContext, _accountNumber),
                    "InvoiceBreakdown"                         => new InvoiceBreakdownAccountData(_internalContext, _accountNumber),
                    nameof(RawDailyData)                       => new RawDailyData(_internalContext, _accountNumber),
                    nameof(RawDetailedData)                    => new RawDetailedData(_internalContext, _accountNumber),
                    _                                          => throw new NotImplementedException()
                };
            }
        }
    }
}
