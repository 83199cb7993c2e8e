/*
 * Backs the agency chooser. It loads the agency list, sorts it by distance when the device
 * location is known and by name otherwise, and switches the app to the main pages once an agency
 * is picked. Loading reads the local store through the shared customerData instance and calls the
 * web API only when that store is empty, while the refresh command refetches every time it runs
 * online. Both paths run on a background task and assign a freshly sorted list to Agencylist.
 * Selecting an agency records it in Settings, saves its details locally and then replaces the main
 * page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using InmateRoster.Views;
using InmateRoster.Abstraction.Model;
using InmateRoster.Helpers;
using InmateRoster.DataAccessLayer;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace InmateRoster.ViewModels
{
    public class AgencyListViewModel: BaseViewModel
    {
        public string _PageHeader = "VALMEMEX-Inmate Info";
        public string _ChooseAgency = "Choose an agency from list";

        /// <summary>
        /// The load and refresh paths share this instance, while SaveAgencyDetail creates its own
        /// new instance instead.
        /// </summary>
        CustomerData customerData = new CustomerData();
        
        bool _IsRefreshing;
        public bool IsRefreshing { get { return _IsRefreshing; } set { SetProperty(ref _IsRefreshing, value); } }

        public List<Customers> _Agencylist = new List<Customers>();
        
        Customers _SelectedItem;

        bool _IsDistanceVisible= true;
                
        public Command RefreshAgencyCommand { get; set; }
        public string PageHeader { get { return _PageHeader; } set { SetProperty(ref _PageHeader, value); } }
        /// <summary>
        /// The getter uppercases the text, so the default is shown as CHOOSE AN AGENCY FROM LIST.
        /// </summary>
        public string ChooseAgency { get { return _ChooseAgency.ToUpper(); } set { SetProperty(ref _ChooseAgency, value); } }
        public List<Customers> Agencylist { get { return _Agencylist; } set { SetProperty(ref _Agencylist, value); } }
        public Customers SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                SetProperty(ref _SelectedItem, value);
                // Only a non-null selection triggers a save, so clearing the selection does not
                // navigate. SaveAgencyDetail is async void, so the setter returns before the save
                // finishes.
                if (_SelectedItem != null)
                {
                    SaveAgencyDetail();
                }
            }
        }
        public bool IsDistanceVisible { get { return _IsDistanceVisible; } set { SetProperty(ref _IsDistanceVisible, value); } }

        public AgencyListViewModel()
        {
            RefreshAgencyCommand = new Command(RefreshAgencyCommandExecute);
        }

        /// <summary>
        /// Runs only when online. It writes the chosen agency's user name and display name to
        /// Settings, fetches and stores its details under a loading dialog, then makes
        /// MasterDetailPageView the main page. If the fetch or the store throws, navigation is
        /// skipped and the error is shown instead.
        /// </summary>
        async void SaveAgencyDetail()
        {
            try
            {
                if (await HaveInternet())
                {
                    Settings.SelectedAgency = _SelectedItem.MobileUserName;
                    Settings.SelectedAgencyName = _SelectedItem.CustomerName;

                    using (UserDialogs.Instance.Loading("Loading..."))
                    {
                        var _CustomerDtl = await WebApi.GetCustomerDetail();
                        new CustomerData().UpsertCustomerDetail(_CustomerDtl);
                    }
                    Xamarin.Forms.Application.Current.MainPage = new MasterDetailPageView();
                }
            }
            catch (Exception ex)
            {
                await DisplayMessageAsync("Error", ex.Message, "OK");
            }
        }

        public async void LoadAgencyList()
        {
            Task.Run(async () =>
            {
                try
                {
                    // Zero for both coordinates stands for no known position, and that decides the
                    // sort order below.
                    Location _location = new Location() { Lat = 0, Lon = 0 };

                    using (UserDialogs.Instance.Loading("Loading..."))
                    {
                        var _deviceLocation = await Common.GetLocation();

                        if (_deviceLocation != null)
                        {
                            _location.Lat = _deviceLocation.Item1;
                            _location.Lon = _deviceLocation.Item2;
                        }
                    }

                    // The web list is fetched only when online and the local store holds no
                    // customers. Once anything is stored, this path reads the cache, and only the
                    // refresh command refetches.
                    if (DoIHaveInternet() && customerData.GetAll().Count <= 0)
                    {
                        using (UserDialogs.Instance.Loading("Loading..."))
                        {
                            var _AgencyList = await WebApi.GetAgencyList(_location);
                            customerData.UpsertCustomer(_AgencyList);
                        }
                    }
                    else if (!DoIHaveInternet() && customerData.GetAll().Count <= 0)
                    {
                        // After this message, the code still falls through and assigns the sorted
                        // stored list, which may be empty.
                        await DisplayMessageAsync("Information", "No Internet Connection.", "OK");
                    }
                                       

                    using (UserDialogs.Instance.Loading("Loading..."))
                    {
                        var _AgencyList = customerData.GetAll();

                        // Both coordinates must be nonzero to sort by distance. A null location
                        // leaves 0,0, which gives a name sort with distances hidden, and so does
                        // Lat 0 with Lon 12.5.
                        if (_location.Lat != 0 && _location.Lon != 0)
                        {
                            IsDistanceVisible = true;
                            Agencylist = _AgencyList.OrderBy(o => o.Distance).ToList();
                        }
                        else
                        {
                            IsDistanceVisible = false;
                            Agencylist = _AgencyList.OrderBy(o => o.CustomerName).ToList();
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayMessageAsync("Error", ex.Message, "OK");
                }
            });
        }

        async void RefreshAgencyCommandExecute()
        {
            Task.Run(async () =>
            {
                try
                {
                    // Unlike LoadAgencyList, this fetches from the web on every online refresh,
                    // whatever the store holds. It then sorts whatever GetAll returns after the
                    // upsert.
                    if (DoIHaveInternet())
                    {
                        var _deviceLocation = await Common.GetLocation();

                        Location _location = new Location() { Lat = 0, Lon = 0 };
                        if (_deviceLocation != null)
                        {
                            _location.Lat = _deviceLocation.Item1;
                            _location.Lon = _deviceLocation.Item2;
                        }
                        var _AgencyList = await WebApi.GetAgencyList(_location);
                        customerData.UpsertCustomer(_AgencyList);
                        var _New_AgencyList = customerData.GetAll();

                        if (_location.Lat != 0 && _location.Lon != 0)
                        {
                            IsDistanceVisible = true;
                            Agencylist = _New_AgencyList.OrderBy(o => o.Distance).ToList();
                        }
                        else
                        {
                            IsDistanceVisible = false;
                            Agencylist = _New_AgencyList.OrderBy(o => o.CustomerName).ToList();
                        }

                        IsRefreshing = false;
                    }                    
                    else
                    {
                        // An offline refresh keeps the current list and only stops the refresh
                        // indicator.
                        DisplayMessage("Information", "No Internet Connection.", "OK");
                        IsRefreshing = false;
                    }
                }            
                catch (Exception ex)
                {
                    await DisplayMessageAsync("Error", ex.Message, "OK");
                }
                finally
                {
                    // This clears the refresh indicator on every exit path, including after an
                    // error.
                    IsRefreshing = false;
                }
            });
        }
    }


}
