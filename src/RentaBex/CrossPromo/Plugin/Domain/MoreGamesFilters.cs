/*
 * Bit flags choosing which product groups the list shows; All combines both.
 */
using System;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    [Flags]
    public enum MoreGamesFilters
    {
        None = 0,
        Published = 1,
        ComingSoon = 2,
        All = Published | ComingSoon
    }
}
