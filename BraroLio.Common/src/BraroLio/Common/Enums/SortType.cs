/*
 * Sort direction, with ASC as the default value 0.
 */
namespace BraroLio.Common.Enums;

public enum SortType
{
    ASC,
    DESC
}
