/*
 * Resolves a data provider by a string key through an indexer.
 */
using BraroLio.Portal.Model.Interface.Data;

namespace BraroLio.Portal.Model.Interface;

public interface IDataFactory
{
    IDataProvider this[string key] { get; }
}
