using System;
using System.Threading.Tasks;
using ObreRo.ViewModels;

namespace ObreRo.Interfaces
{
    /// <summary>
    ///     Build for infinite scroll to be used
    /// </summary>
    public interface IInfiniteScrolling
    {
        bool IsLoading { get; set; }
        /// <summary>
        /// Called with the last item shown to decide if the next page is due.
        /// </summary>
        bool NeedToLoadMore(object lastObject);
        Task LoadMoreAsync();
        
        Func<Task> LoadMoreFunc { get; set; }
    }
}
