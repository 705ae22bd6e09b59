/*
 * Builds an ISMSService for a given organisation code.
 */
namespace BraroLio.Portal.Service;

public interface ISMSServiceFactory
{
    public ISMSService Create(string orgCode);
}
