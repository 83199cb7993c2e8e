/*
 * Backs the side menu of the master-detail shell, where each menu command replaces either the
 * detail page or the whole main page. The three list commands and the agency info command wrap a
 * new view in a NavigationPage coloured from the app resources and then close the menu. Choosing
 * another jail swaps the main page for the agency list. The agency logo is read from the local
 * customer data when the view model is built, and the map command opens the agency's stored
 * location with driving directions.
 */
using InmateRoster.Abstraction.Enums;
using InmateRoster.Abstraction.Model;
using InmateRoster.DataAccessLayer;
using InmateRoster.Helpers;
using InmateRoster.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace InmateRoster.ViewModels
{
    public class MasterDetailViewModel : BaseViewModel
    {
        #region Variables

        private string _AgencyName;
        private byte[] _AgencyImage;       

        #endregion

        #region Properties

        /// <summary>
        /// The getter reads the selected agency name from Settings each time, so a value given to
        /// the setter raises a change but is never returned.
        /// </summary>
        public string AgencyName { get => Settings.SelectedAgencyName; set => SetProperty(ref _AgencyName, value); }
        public byte[] AgencyImage { get => _AgencyImage; set => SetProperty(ref _AgencyImage, value); }

        public Command CurrentInmateCommand { get; private set; }
        public Command ArrestedInmateCommand { get; private set; }
        public Command ReleasedInmateCommand { get; private set; }
        public Command AgencyInfoCommand { get; private set; }
        public Command ChooseAnotherJailCommand { get; private set; } 
        public Command MapViewCommand { get; private set; }

        #endregion

        #region Constructor

        public MasterDetailViewModel()
        {
            CurrentInmateCommand = new Command(CurrentInmateCommandExecute);
            ArrestedInmateCommand = new Command(ArrestedInmateCommandExecute);
            ReleasedInmateCommand = new Command(ReleasedCommandExecute);

            AgencyInfoCommand = new Command(AgencyInfoCommandExecute);
            ChooseAnotherJailCommand = new Command(ChooseAnotherJailCommandExecute);
            MapViewCommand = new Command(MapViewCommandExecute);

            AgencyImage = new CustomerData().getCustomerImage();
        }

        #endregion

        #region Methods

        private void CurrentInmateCommandExecute()
        {
            // Does nothing when MainPage is some other page type.
            if (Application.Current.MainPage is MasterDetailPageView mpage)
            {
                // The bar colours come from the application resources; the lookup throws if a key
                // is missing, and the cast throws if the value is not a Color.
                mpage.Detail = new NavigationPage(new InmateView(ePageType.Current))
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["NavigationBarColor"],
                    BarTextColor = (Color)Application.Current.Resources["WhiteColor"]
                };
                // Closes the menu so the new page is in view.
                mpage.IsPresented = false;
            }
        }

        private void ArrestedInmateCommandExecute()
        {
            if (Application.Current.MainPage is MasterDetailPageView mpage)
            {
                mpage.Detail = new NavigationPage(new InmateView(ePageType.Arrest))
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["NavigationBarColor"],
                    BarTextColor = (Color)Application.Current.Resources["WhiteColor"]
                };
                mpage.IsPresented = false;
            }
        }

        private void ReleasedCommandExecute()
        {
            if (Application.Current.MainPage is MasterDetailPageView mpage)
            {
                mpage.Detail = new NavigationPage(new InmateView(ePageType.Release))
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["NavigationBarColor"],
                    BarTextColor = (Color)Application.Current.Resources["WhiteColor"]
                };
                mpage.IsPresented = false;
            }
        }

        private void AgencyInfoCommandExecute()
        {
            if (Application.Current.MainPage is MasterDetailPageView mpage)
            {
                mpage.Detail = new NavigationPage(new AgencyInformationView())
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["NavigationBarColor"],
                    BarTextColor = (Color)Application.Current.Resources["WhiteColor"]
                };
                mpage.IsPresented = false;
            }          
        }

        private void ChooseAnotherJailCommandExecute()
        {
            // Replaces the whole master-detail page, so its menu and navigation stacks are
            // discarded.
            Application.Current.MainPage = new NavigationPage(new AgencyListView());            
        }

        private async void MapViewCommandExecute()
        {
            try
            {
                CustomerDetail cd = new CustomerData().getCustomerDetail();
                // Latitude and longitude are converted to double; a value that cannot be converted
                // throws and lands in the catch below.
                var location = new Xamarin.Essentials.Location(Convert.ToDouble(cd.Latitude), Convert.ToDouble(cd.Longitude));
                var options = new MapLaunchOptions { NavigationMode = NavigationMode.Driving, Name = cd.CustomerName };
                // Opens the platform map app at the agency's position in driving mode, labelled
                // with the customer name.
                await Map.OpenAsync(location, options);
            }
            catch (Exception ex)
            {
                await DisplayMessageAsync("Error", ex.Message, "OK");
            }

        }        
       

        private void LoadAgencyLogo()
        {
            // Reloads the logo the same way the constructor does.
            AgencyImage = new CustomerData().getCustomerImage();
        }
        #endregion
    }
}
