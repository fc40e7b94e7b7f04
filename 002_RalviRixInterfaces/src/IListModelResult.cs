using System.Collections.Generic;

namespace RalviRix.Interfaces
{
    /// <summary>Common interface for a ListModelResult.</summary>
    public interface IListModelResult<TModel>
    {
        /// <summary>Gets or sets information about page.</summary>
        PageModel PageInfo { get; set; }

        /// <summary>Gets or sets result with paginations.</summary>
        List<TModel> Results { get; set; }
    }
}
