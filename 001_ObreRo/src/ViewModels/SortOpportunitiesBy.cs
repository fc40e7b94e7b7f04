/*
 * Sort orders for opportunity lists, from Recommended to Random.
 */
using System;
namespace ObreRo.ViewModels
{

    public enum SortOpportunitiesBy
    {
        Recommended,
        Newest,
        Popular,
        Upcoming,
        Random,
    }
}
