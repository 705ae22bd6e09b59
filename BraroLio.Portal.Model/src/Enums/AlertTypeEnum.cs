/*
 * Two alert kinds, 1 and 2, each with a Description used as display text.
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums
{
    public enum AlertTypeEnum
    {
        [Description("Volume Change")] Volume = 1,
        [Description("Price Change")] Price = 2
    }
}
