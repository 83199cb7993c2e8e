/*
 * Builds a master-detail page with MasterDetailView as its menu and a navigation stack opened on
 * the mugshot inmate view as its detail.
 */
using InmateRoster.Abstraction.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InmateRoster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPageView : MasterDetailPage
    {

        public MasterDetailPageView()
        {
            try
            {
                masterPage = new MasterDetailView();
                Master = masterPage;

                // Bar colours come from application resources by key.
                Detail = new NavigationPage(new InmateView(ePageType.Mugshot))
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["NavigationBarColor"],
                    BarTextColor = (Color)Application.Current.Resources["WhiteColor"]
                };
            }
            catch (System.Exception e)
            {
                // A missing key or a non-Color value lands here and shows as an alert.
                DisplayAlert("Error", e.Message, "OK");
            }
        }
    }
}
