/*
 * Drives one inmate list page, whose ePageType picks current inmates, recent arrests or recent
 * releases. LoadInmates fills the local store from the web API only when online and the store
 * holds nothing for that page, then reads the list and agency name from the store.
 * RefreshAgencyCommandExecute downloads again only when the server's last upload date differs from
 * the one saved in Settings for that page. Both keep _UnFilteredInmateList as the full list that
 * FilterList narrows by name, and both set the title with the count. Selecting an inmate pushes a
 * detail page holding the whole list for paging.
 */
using Acr.UserDialogs;
using InmateRoster.Abstraction.Enums;
using InmateRoster.Abstraction.Model;
using InmateRoster.DataAccessLayer;
using InmateRoster.Helpers;
using InmateRoster.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace InmateRoster.ViewModels
{
    public class InmateViewModel : BaseViewModel
    {
        #region Bindings

        public ICommand NavigateToInmateDetailCommand { get; set; }
        public Command RefreshAgencyCommand { get; set; }

        #endregion Bindings

        #region Variables

        private string _AgencyName;
        /// <summary>
        /// Both lists start empty, so filtering and the title count work before the first load.
        /// </summary>
        private List<Inmate> _InmateList = new List<Inmate>();
        private List<Inmate> _UnFilteredInmateList = new List<Inmate>();
        private string _PageTitle;
        private bool _IsRefreshing = false;
        private ePageType _PageType;
        private Inmate _SelectedItem;


        #endregion

        #region Fields
        /// <summary>
        /// True while no filter is applied; FilterList clears it on the first non-empty text and
        /// sets it again when the text is emptied.
        /// </summary>
        private bool isfilteredfirsttime = true;
        #endregion
        #region Properties
        public string AgencyName { get => _AgencyName; set => SetProperty(ref _AgencyName, value); }
        public List<Inmate> InmateList { get => _InmateList; set => SetProperty(ref _InmateList, value); }
        /// <summary>
        /// Holds the full list behind any filter; most code writes the field directly, which raises
        /// no change notice.
        /// </summary>
        public List<Inmate> UnFilteredInmateList { get => _UnFilteredInmateList; set => SetProperty(ref _UnFilteredInmateList, value); }
        public string PageTitle { get => _PageTitle; set => SetProperty(ref _PageTitle, value); }
        public bool IsRefreshing { get => _IsRefreshing; set => SetProperty(ref _IsRefreshing, value); }
        public ePageType PageType { get => _PageType; set => SetProperty(ref _PageType, value); }
        public Inmate SelectedItem
        {
            get => _SelectedItem;
            set
            {
                // Stored and announced before navigation, so the detail page receives the new
                // selection.
                SetProperty(ref _SelectedItem, value);

                if (_SelectedItem != null)
                {
                    // Checks the Detail navigation stack so repeated taps cannot push a second
                    // detail page; an open detail page stays as it is. The cast expects MainPage
                    // to be a MasterDetailPageView.
                    bool isexists = ((MasterDetailPageView)Application.Current.MainPage).Detail.Navigation.NavigationStack.OfType<InmateDetailView>().Any();
                    if (!isexists)
                    {
                        ((MasterDetailPageView)Application.Current.MainPage).Detail.Navigation.PushAsync(new InmateDetailView(_SelectedItem, InmateList));
                    }

                }
            }

        }
        #endregion

        #region Methods
        public InmateViewModel()
        {

            RefreshAgencyCommand = new Command(RefreshAgencyCommandExecute);
            NavigateToInmateDetailCommand = new Command<Inmate>(NavigateToInmateDetailCommandExecute);
        }

        private void NavigateToInmateDetailCommandExecute(Inmate inmate)
        {
            // Goes through the setter so a tap and a binding share one navigation path.
            SelectedItem = inmate;
        }

        public void LoadInmates()
        {
                // Runs off the UI thread and is not awaited, so the caller returns at once; errors
                // reach the user only through the message in the catch.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        InmateData inmateData = new InmateData();

                        List<Inmate> inmates = null;

                        // The loading dialog is disposed when the using block ends, on success or
                        // exception.
                        using (UserDialogs.Instance.Loading("Loading...", null, null, true, null))
                        {
                            // Fetches only when the store has no rows for this page type, so later
                            // loads read the store and newer data comes only from a refresh. The
                            // server's upload date is saved per page type for
                            // RefreshAgencyCommandExecute to compare.
                            if (DoIHaveInternet() && inmateData.GetAll(PageType).Count<=0)
                            {
                                switch (PageType)
                                {
                                    case ePageType.Current:
                                        inmates = await WebApi.GetCurrentInmateList();
                                        Settings.LastLocalUpdateDate_Current = await WebApi.GetLastUploadDate(); 
                                        inmateData.UpsertInmate(inmates, PageType);
                                        break;


                                    case ePageType.Arrest:
                                        inmates = await WebApi.GetRecentArrestList();
                                        Settings.LastLocalUpdateDate_Arrest = await WebApi.GetLastUploadDate();
                                        inmateData.UpsertInmate(inmates, PageType);
                                        break;

                                    case ePageType.Release:
                                        inmates = await WebApi.GetRecentReleasesInmateList();
                                        Settings.LastLocalUpdateDate_Release = await WebApi.GetLastUploadDate();
                                        inmateData.UpsertInmate(inmates, PageType);
                                        break;
                                }
                            }
                            else if (!DoIHaveInternet() && inmateData.GetAll(PageType).Count <= 0)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayMessageAsync("Information", "No Internet Connection.", "OK");
                                });
                            }

                            AgencyName = inmateData.GetAgencyName();
                            // Read from the store in every case, so the page shows stored rows
                            // even when the fetch above was skipped.
                            InmateList = inmateData.GetAll(PageType);
                            // Resets the filter's base list; isfilteredfirsttime is left
                            // unchanged.
                            _UnFilteredInmateList = InmateList;
                            SetPageTitle();
                        }
                    }
                    catch (Exception ex)
                    {
                       Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayMessageAsync("Information", ex.Message, "OK");
                        });
                    }


                });
        }

        private async void RefreshAgencyCommandExecute()
        {

            var inmateData = new InmateData();

            try
            {
                if (DoIHaveInternet())
                {
                    var lastUploaddate = await WebApi.GetLastUploadDate();
                    // Example: a saved date equal to the server's means no download, only a reread
                    // of the store; any difference replaces the stored list and saves the new
                    // date.
                    switch (PageType)
                    {
                        case ePageType.Current:
                            if (Settings.LastLocalUpdateDate_Current != lastUploaddate)
                            {
                                inmateData.UpsertInmate(await WebApi.GetCurrentInmateList(), PageType);
                                Settings.LastLocalUpdateDate_Current = lastUploaddate;
                            }
                            break;


                        case ePageType.Arrest:
                            if (Settings.LastLocalUpdateDate_Arrest != lastUploaddate)
                            {
                                inmateData.UpsertInmate(await WebApi.GetRecentArrestList(), PageType);
                                Settings.LastLocalUpdateDate_Arrest = lastUploaddate;
                            }
                            break;

                        case ePageType.Release:
                            if (Settings.LastLocalUpdateDate_Release != lastUploaddate)
                            {
                                inmateData.UpsertInmate(await WebApi.GetRecentReleasesInmateList(), PageType);
                                Settings.LastLocalUpdateDate_Release = lastUploaddate;
                            }
                            break;

                        // Any other page type downloads current inmates every time and saves the
                        // date under Current.
                        default:
                            inmateData.UpsertInmate(await WebApi.GetCurrentInmateList(), PageType);
                            Settings.LastLocalUpdateDate_Current = lastUploaddate;
                            break;
                    }

                    InmateList = inmateData.GetAll(PageType);
                    _UnFilteredInmateList = InmateList;
                    // An exception from the web calls skips this; the catch below clears it instead.
                    IsRefreshing = false;
                }
                else
                {
                    // Offline, the stored list is shown again without any message.
                    InmateList = inmateData.GetAll(PageType);
                    _UnFilteredInmateList = InmateList;
                    IsRefreshing = false;
                }
            }
            catch (Exception ex)
            {
                IsRefreshing = false;
                await DisplayMessageAsync("Information", ex.Message, "OK");
            }

            // Also runs after the catch, so the title count matches whichever list is now held.
            SetPageTitle();
        }

        private void SetPageTitle()
        {
            try
            {
                // Example: 42 rows give Inmates In-Jail (42), while a null list concatenates as
                // empty, giving Inmates In-Jail (). Any other page type leaves the title
                // unchanged.
                switch (PageType)
                {
                    case ePageType.Current:
                        PageTitle = "Inmates In-Jail (" + _InmateList?.Count + ")";
                        break;

                    case ePageType.Arrest:
                        PageTitle = "24-hour Arrested (" + _InmateList?.Count + ")";
                        break;

                    case ePageType.Release:
                        PageTitle = "24-hour Released (" + _InmateList?.Count + ")";
                        break;
                }
            }
            catch (Exception ex)
            {
                DisplayMessage("Information", ex.Message, "OK");
            }
        }
        
        /// <summary>
        /// The first non-empty filter saves the full list, as a load or refresh does. Every later
        /// filter is applied to that saved list, not to the narrowed one. An empty filter puts the
        /// full list back and lets the next filter save a new one. Matching is a substring test
        /// that ignores case, and a null sFilter throws.
        /// </summary>
        public void FilterList(string sFilter)
        {


            if (sFilter.Length > 0)
            {
                if (isfilteredfirsttime)
                {
                    isfilteredfirsttime = false;
                    _UnFilteredInmateList = InmateList;
                }
                // Example: the filter smi matches a FullName of John Smith, since both sides are
                // lower-cased with the invariant culture.
                InmateList = _UnFilteredInmateList
                                .Where(x => x.FullName.ToLowerInvariant().Contains(sFilter.ToLowerInvariant())).ToList();

            }
            else
            {
                InmateList = _UnFilteredInmateList;
                isfilteredfirsttime = true;
            }
        }
        #endregion
    }
}
