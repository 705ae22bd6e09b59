using System.Reflection;
using BraroLio.Portal.Service;

namespace BraroLio.Tests.Service;

/// <summary>
/// An ICoreRepo whose entity sets are in-memory lists; a set not given is null.
/// </summary>
public class FakeCoreRepo : DispatchProxy
{
    private readonly Dictionary<string, object> _sets = new();

    public static ICoreRepo Create(params (string name, object set)[] sets)
    {
        var repo = DispatchProxy.Create<ICoreRepo, FakeCoreRepo>();
        foreach (var (name, set) in sets) ((FakeCoreRepo)(object)repo)._sets["get_" + name] = set;
        return repo;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
        _sets.TryGetValue(targetMethod!.Name, out var set) ? set : null;
}

/// <summary>
/// An entity set over a list; Items is the queryable the test hands in.
/// </summary>
public class FakeSet<T>(List<T> rows, IQueryable<T>? items = null) : ICoreEntity<T> where T : class
{
    public IQueryable<T> Items => items ?? rows.AsQueryable();
    public T? Get(params object[] key) => throw new NotSupportedException();
    public T Add(T entity) { rows.Add(entity); return entity; }
    public void Update(T entity) { }
    public void Delete(T entity) => rows.Remove(entity);
    public void AddRange(T[] entities) => rows.AddRange(entities);
    public void DeleteRange(T[] entities) => rows.RemoveAll(entities.Contains);
}
