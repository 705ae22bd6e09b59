/*
 * Checks a tenancy string against an org code, returning no value.
 */
namespace BraroLio.Portal.Service;

public interface ITennancyOrgAccessValidator
{
    void ValidateTenancy(string Tenancy, string org);
}
