/*
 * A ClientDataService whose validation fails with a message when Account is blank and otherwise
 * returns "OK".
 */
using Common.Interfaces;
using BraroLio.Portal.Client.Service.Implementations;

namespace BraroLio.Portal.Client.Service.Implementations
{
    public class GeneralSqlClientDataService : ClientDataService
    {
        public GeneralSqlClientDataService(IHttpClientService httpClientService) : base(httpClientService)
        { 
        }

        protected override (bool, string) Validate()
        {
            if (string.IsNullOrWhiteSpace(Account))
            {
                return (false,$"Account is required");
            }
            return (true, "OK");
        }
    }
}
