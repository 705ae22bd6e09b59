/// <summary>
/// Which part of a data view query an UpdateItem changes: the query definition or its display.
/// </summary>
public enum PropertyType
{
    Query,
    Display
}
