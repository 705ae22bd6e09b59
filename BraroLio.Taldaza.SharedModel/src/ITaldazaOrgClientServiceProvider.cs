namespace BraroLio.Taldaza.SharedModel;

/// <summary>
/// Resolves the ITaldazaService for the current organisation, asynchronously.
/// </summary>
public interface ITaldazaOrgClientServiceProvider
{
    Task<ITaldazaService> GetTaldazaService();
}
