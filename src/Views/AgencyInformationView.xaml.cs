/*
 * Code-behind for a compiled XAML page that builds its layout, then asks its view model to load
 * agency information.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using InmateRoster.Abstraction;
using FFImageLoading.Forms;
using InmateRoster.ViewModels;
using InmateRoster.Constants;

namespace InmateRoster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]	
    public partial class AgencyInformationView : ContentPage
    {
        public AgencyInformationView()
        {
            InitializeComponent();
            // InitializeComponent must run first, so the XAML-created agencyInformationViewModel
            // exists before LoadAgencyInfo is called.
            agencyInformationViewModel.LoadAgencyInfo();
        }
    }
}
