/*
 * Names the column kinds a grid page can render. Member order sets each underlying integer,
 * starting with String = 0.
 */
using System;

namespace BraroLio.Portal.Client.Enums
{
    public enum AlsalioGridPageColumnType
    {
        String,
        Number,
        Picture,
        Chip,
        IconButton,
        Settings,
        Icon,
        Link,
        Expand,
        Decimal,
        IconButtonGroup
    }
}
