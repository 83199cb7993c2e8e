/*
 * Page whose agency list is refreshed through its view model whenever it appears.
 */
using InmateRoster.ViewModels;
using Xamarin.Forms;

namespace InmateRoster.Views
{
    public partial class AgencyListView : ContentPage
    {
        public AgencyListView()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading here rather than in the constructor refreshes the list each time the page is
            // shown again.
            agencyListViewModel.LoadAgencyList();

        }
    }
}
