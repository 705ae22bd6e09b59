/*
 * Sort choices for ordering items, with explicit values from 1.
 */
namespace BraroLio.Settlements.FrontEnd.Models;

internal enum OrderByOption
{
    Diff = 1,
    Volume = 2,
    Alphabetical = 3
}
