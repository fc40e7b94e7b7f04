/*
 * Screen model that holds opportunity search results. It forwards refresh and clear-search actions
 * to those results.
 */
using ObreRo.Systems;
using RedCorners.Forms;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
	public class ServeViewModel : BindableModel
	{
		public Command ClearSearchResultsCommand { get; private set; }

		public OpportunitySearchResultsViewModel Opportunities { get; set; } = new OpportunitySearchResultsViewModel();

		public ServeViewModel()
		{
			ClearSearchResultsCommand = new Command(ClearSearchResults);
		}

		public override void Refresh()
		{
			Opportunities.Refresh();
			// Marks the model complete once the results' Refresh call returns.
			Status = RedCorners.Models.TaskStatuses.Complete;
		}

		void ClearSearchResults()
		{
			Opportunities.ClearSearchResults();
		}

		/// <summary>
		/// Alias that exposes the inherited refresh command under another name.
		/// </summary>
		public Command ShowCommand => RefreshCommand;

	}
}
