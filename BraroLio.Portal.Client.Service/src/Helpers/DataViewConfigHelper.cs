using System.Reflection;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Client.Service.Helpers;

/// <summary>
/// Edits a data view configuration in place: its own settings, its query definitions (by Id) and
/// their render definitions, by property name. A query Id that is not in the configuration, or a
/// property name the target does not have, changes nothing.
/// </summary>
public static class DataViewConfigHelper
{
    public static void UpdateConfigProperty(DataViewConfiguration config, string name, object? value)
    {
        SetProperty(config, name, value);
    }

    public static void UpdateMainDisplay(DataViewConfiguration config, DataViewConfiguration.MainDisplay display)
    {
        config.Display = display;
    }

    public static void UpdateQueryProperty(DataViewConfiguration config, string id, string name, object? value)
    {
        var query = config.Queries.FirstOrDefault(q => q.Id == id);
        if (query != null) SetProperty(query, name, value);
    }

    public static void UpdateRenderDefinitionProperty(DataViewConfiguration config, string id, string name, object? value)
    {
        var query = config.Queries.FirstOrDefault(q => q.Id == id);
        if (query?.Display != null) SetProperty(query.Display, name, value);
    }

    /// <summary>
    /// Query updates go to the query definition, display updates to its render definition.
    /// </summary>
    public static void ApplyUpdates(DataViewConfiguration config, IEnumerable<UpdateItem> updates)
    {
        foreach (var update in updates)
        {
            if (update.Type == PropertyType.Query)
                UpdateQueryProperty(config, update.Id, update.Name, update.Value);
            else
                UpdateRenderDefinitionProperty(config, update.Id, update.Name, update.Value);
        }
    }

    /// <summary>
    /// The whole list is replaced, so the configuration renumbers its account groups.
    /// </summary>
    public static void AddQueryDefinition(DataViewConfiguration config, DataViewConfiguration.QueryDefinition query)
    {
        config.Queries = [.. config.Queries, query];
    }

    public static void RemoveQueryDefinition(DataViewConfiguration config, string id)
    {
        config.Queries = config.Queries.Where(q => q.Id != id).ToList();
    }

    public static void RemoveAllQueries(DataViewConfiguration config)
    {
        config.Queries = [];
    }

    /// <summary>
    /// Repeats the configuration's queries so it holds count sets: the originals first, then
    /// clones with new Ids, in order. ids is filled with the Id of every resulting query in that
    /// order. Example: two queries and a count of 2 give four queries, ids[2] and ids[3] being the
    /// clones.
    /// </summary>
    public static DataViewConfiguration DuplicateQueries(DataViewConfiguration config, int count, ref List<string> ids)
    {
        var originals = config.Queries;
        var queries = new List<DataViewConfiguration.QueryDefinition>(originals);
        for (var i = 1; i < count; i++)
            queries.AddRange(originals.Select(q => q.Clone()));
        config.Queries = queries;
        ids.AddRange(queries.Select(q => q.Id));
        return config;
    }

    /// <summary>
    /// Values are converted to the property's type where they differ, e.g. "3" to an int.
    /// </summary>
    private static void SetProperty(object target, string name, object? value)
    {
        var property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
        if (property is not { CanWrite: true }) return;
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        if (value != null && !type.IsInstanceOfType(value))
            value = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        property.SetValue(target, value);
    }
}
