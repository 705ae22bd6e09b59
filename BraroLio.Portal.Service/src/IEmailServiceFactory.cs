/*
 * Builds an IEmailService for a given organisation code.
 */
namespace BraroLio.Portal.Service;

public interface IEmailServiceFactory
{
    IEmailService Create(string orgCode);
}
