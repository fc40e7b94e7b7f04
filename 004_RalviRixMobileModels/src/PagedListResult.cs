using RalviRix.Interfaces;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models
{
    /// <summary>
    /// One page of results; PageInfo is set whenever Results is.
    /// </summary>
    public class PagedListResult<T> : IListModelResult<T>
    {
        public PageModel PageInfo { get; set; }
        public List<T> Results { get; set; }
    }
}
