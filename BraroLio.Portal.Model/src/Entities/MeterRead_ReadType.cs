/*
 * Two read kinds for a meter read, stored as 0 and 1.
 */
using System;

namespace BraroLio.Portal.Model.Entities
{
    public enum MeterRead_ReadType
    {
        Interval = 0,
        Index = 1,
    }
}
