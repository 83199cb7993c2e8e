/*
 * Backs an agency details screen. LoadAgencyInfo fills AgencyInfo from the local customer store,
 * and the refresh command pulls fresh details from the web API, saves them locally and reads them
 * back. The website, map and phone commands all read the current AgencyInfo, so they act on
 * whatever the last load or refresh put there. The label properties return fixed text from their
 * getters and use their backing fields only in the setters.
 */
using System;
using Xamarin.Forms;
using InmateRoster.Views;
using InmateRoster.Abstraction.Model;
using InmateRoster.DataAccessLayer;
using Map = Xamarin.Essentials.Map;
using Xamarin.Essentials;
using Acr.UserDialogs;

namespace InmateRoster.ViewModels
{
    public class AgencyInformationViewModel : BaseViewModel
    {
        CustomerDetail _AgencyInfo;
        public CustomerDetail AgencyInfo { get { return _AgencyInfo; } set { SetProperty(ref _AgencyInfo, value); } }

        string _PageTitle;
        /// <summary>
        /// The getter always returns the fixed title, so a value passed to the setter is stored in
        /// _PageTitle but is never read back by this property.
        /// </summary>
        public string PageTitle { get { return "Agency Information"; } set { SetProperty(ref _PageTitle, value); } }

        string _AgencyName;
        public string AgencyName { get { return "Agency Information"; } set { SetProperty(ref _AgencyName, value); } }

        string _AddressLabel;
        public string AddressLabel { get { return "Address: "; } set { SetProperty(ref _AddressLabel, value); } }

        string _PhoneLabel;
        public string PhoneLabel { get { return "Phone: "; } set { SetProperty(ref _PhoneLabel, value); } }

        string _HoursLabel;
        public string HoursLabel { get { return "Hours: "; } set { SetProperty(ref _HoursLabel, value); } }

        string _WebsiteLabel;
        public string WebsiteLabel { get { return "Website: "; } set { SetProperty(ref _WebsiteLabel, value); } }

        string _VisitationRuleLabel;
        
        public string VisitationRuleLabel { get { return "Visitation Rule: "; } set { SetProperty(ref _VisitationRuleLabel, value); } }

        bool _IsBusy;
        public bool IsBusy { get { return _IsBusy; } set { SetProperty(ref _IsBusy, value); } }

        public Command UrlTapCommand { get; set; }
        public Command ShowMapCommand { get; private set; }
        public Command RefreshCommand { get; private set; }
        public Command openPhoneCommand { get; private set; }


        public AgencyInformationViewModel()
        {
            UrlTapCommand = new Command(UrlTapCommandExecute);
            ShowMapCommand = new Command(ShowMapCommandExecute);
            RefreshCommand = new Command(RefreshCommandExecute);
            openPhoneCommand = new Command(openPhoneCommandExcecute);
        }

        /// <summary>
        /// Reads the stored customer detail synchronously while a loading dialog is shown. The
        /// using block closes the dialog even when the read throws, and the exception text is then
        /// shown as an information message.
        /// </summary>
        public void LoadAgencyInfo()
        {
            try
            {
                
                using(UserDialogs.Instance.Loading("Loading..."))
                {
                    AgencyInfo = new CustomerData().getCustomerDetail();
                }
                
            }
            catch (Exception ex)
            {
                DisplayMessage("Information", ex.Message, "OK");
            }
        }

        void UrlTapCommandExecute()
        {           
            // Uri construction needs an absolute address, so a null or relative Website value
            // throws here.
            Device.OpenUri(new Uri(AgencyInfo.Website));
        }

        async void ShowMapCommandExecute()
        {
            try
            {
                // Latitude and longitude are converted to doubles before the launch, and a
                // conversion or launch error is caught below and shown. NavigationMode.None opens
                // the map at the point, labelled with the customer name, without starting
                // directions.
                await Map.OpenAsync(new Xamarin.Essentials.Location(Convert.ToDouble(AgencyInfo.Latitude),Convert.ToDouble(AgencyInfo.Longitude)), new MapLaunchOptions {NavigationMode=NavigationMode.None,Name= AgencyInfo.CustomerName });
            }
            catch (Exception ex)
            {
                await DisplayMessageAsync("Error", ex.Message, "OK");
            }
        }

        async void RefreshCommandExecute()
        {
            try
            {
                IsBusy = true;
                // When offline, the refresh does nothing except clear IsBusy in finally.
                if(await HaveInternet())
                {
                    // The details are stored first and then read back, so AgencyInfo reflects what
                    // is saved locally rather than the raw web response.
                    new CustomerData().UpsertCustomerDetail(await WebApi.GetCustomerDetail());
                    AgencyInfo = new CustomerData().getCustomerDetail();
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await DisplayMessageAsync("Error", ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        void openPhoneCommandExcecute()
        {            
            // The stored number is appended unchanged after the tel: scheme, so the platform
            // receives it in whatever format it was saved.
            Device.OpenUri(new Uri("tel:" + AgencyInfo.ContactPhone));
        }
    }
}
