using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The <see cref="IEntityHierarchy{TItem, TQueryDto}"/> interface defines for classes that 
///  can perform hierarchy operations on entities.
/// </summary>
/// <typeparam name="TNodeItem">The return type when performing a hierarchy operation</typeparam>
/// <typeparam name="TQueryDto">The query request object that's used in queries retured <typeparamref name="TNodeItem"/></typeparam>
/// <remarks>
/// The <see cref="IEntityHierarchy{TNodeItem, TQueryDto}"/> interface is satisfied by types satisfying the following.
///
/// If a class has a parent child relationship to itself, for example is a document an employee or an account?
/// Accounts are themselves hierarchical. 
/// </remarks>
public interface IEntityHierarchy<TNodeItem, TQueryDto>
    where TQueryDto : QueryRequest
{
    /// <summary>
    /// Retrieves the related hierarchy.
    /// </summary>
    /// <returns></returns>
    public Task<TreeQueryResult<TNodeItem>> HierarchyAsync();
    /// <summary>
    /// Same as the parameterless overload but filtered by a query request.
    /// </summary>
    public Task<TreeQueryResult<TNodeItem>> HierarchyAsync(TQueryDto queryRequest);
}
