using System.Threading.Tasks;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// Represents external structures
/// </summary>
/// <typeparam name="Tdata">Out type</typeparam>
/// <typeparam name="TUpdatedto">Input type</typeparam>
public interface IExternalInstance<Tdata, TUpdatedto>
{
    /// <summary>
    /// Reads or updates an external record with separate output and input types.
    /// </summary>
    Task<Tdata> DataAsync();

    Task<Tdata> UpdateAsync(TUpdatedto updateDto);
}
