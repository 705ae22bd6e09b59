/*
 * Read kinds as integers; Interval (0) is the default and Consumption is 1.
 */
namespace BraroLio.Portal.Model.Enums;

public enum CisReadType : int
{
    Interval = 0,
    Consumption = 1,
}
