namespace BraroLio.Portal.Service;

/// <summary>
/// One entity set of <see cref="ICoreRepo"/>. Items is queryable (EF Include/AsNoTracking apply);
/// Add/Update/Delete only track the change, which is written by ICoreRepo.SaveChanges(Async).
/// </summary>
public interface ICoreEntity<T> where T : class
{
    IQueryable<T> Items { get; }

    /// <summary>
    /// Finds an entity by its primary key; null when there is none.
    /// </summary>
    T? Get(params object[] key);

    /// <summary>
    /// Returns the entity added, so callers can keep it for its generated key after saving.
    /// </summary>
    T Add(T entity);
    void Update(T entity);
    void Delete(T entity);
    void AddRange(T[] entities);
    void DeleteRange(T[] entities);
}
