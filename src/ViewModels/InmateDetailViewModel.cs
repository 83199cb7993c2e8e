/*
 * Shows one inmate's photo, charges, court dates, bonds and PBR records, reading them from the
 * local store or first fetching them from the web API. InitialiseDetailData picks the source.
 * Offline, or online for an inmate already marked downloaded while no refresh runs, it reads the
 * cache at once. Otherwise it starts background tasks that fetch and store each part. Each of the
 * four list downloads sets its flag and calls SendMessage, and only the last to finish reloads
 * from cache, marks the inmate downloaded and sends InitialiseDetailCardData. NextPrevious steps
 * through InmateList and reloads, while RefreshCommandExecute sets IsBusy so the download branch
 * is taken.
 */
using Acr.UserDialogs;
using InmateRoster.Abstraction.Model;
using InmateRoster.DataAccessLayer;
using InmateRoster.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace InmateRoster.ViewModels
{
    public class InmateDetailViewModel : BaseViewModel
    {
        #region Binding variables
        public ICommand RefreshCommand { get; set; }
        public Command CloseImageCommand { get; private set; }
        public Command ShowPictureCommand { get; private set; }
        #endregion
        #region Variables
        /// <summary>
        /// Each of these four is set by its list download when it ends, on success or failure, and
        /// all are cleared together in SendMessage once every one is true.
        /// </summary>
        bool _isCourtLoaded;
        bool _isChargesLoaded;
        bool _isBondsLoaded;
        bool _isPBRLoaded;
        readonly object _FlagLock = new object();

        private bool _IsBusy;
        private List<Inmate> _InmateList;
        private Inmate _InmateDetail;
        private string _title;
        List<InmateCharge> _inmateCharges;
        List<InmateBond> _inmateBonds;
        List<InmateCourt> _inmateCourt;
        List<InmatePBR> _inmatePBRs;

        #endregion
        #region Constructor
        public InmateDetailViewModel()
        {
            _isCourtLoaded = false;
            _isChargesLoaded = false;
            _isBondsLoaded = false;
            _isPBRLoaded = false;

            RefreshCommand = new Command<Inmate>(RefreshCommandExecute);
            CloseImageCommand = new Command(CloseImageCommandExecute);
        }


        /// <summary>
        /// True while a refresh runs: RefreshCommandExecute sets it, and SendMessage or the cache
        /// path clears it.
        /// </summary>
        public bool IsBusy { get => _IsBusy; set => SetProperty(ref _IsBusy, value); }
        /// <summary>
        /// Unlike the other properties, assigned straight to the field, so setting a new list
        /// raises no change notice; NextPrevious reads it to step between inmates.
        /// </summary>
        public List<Inmate> InmateList { get => _InmateList; set => _InmateList = value; }
        public Inmate InmateDetail { get => _InmateDetail; set => SetProperty(ref _InmateDetail, value); }
        /// <summary>
        /// The getter always returns Detail, so a value set here is stored and announced but never
        /// read back.
        /// </summary>
        public string Title { get => "Detail"; set => SetProperty(ref _title, value); }
        public List<InmateCharge> inmateCharges { get => _inmateCharges; set => SetProperty(ref _inmateCharges, value); }
        public List<InmateBond> inmateBonds { get => _inmateBonds; set => SetProperty(ref _inmateBonds, value); }
        public List<InmateCourt> inmateCourts { get => _inmateCourt; set => SetProperty(ref _inmateCourt, value); }
        public List<InmatePBR> inmatePBRs { get => _inmatePBRs; set => SetProperty(ref _inmatePBRs, value); }

        #endregion
        #region Methods

        public void InitialiseDetailData()
        {
            // Offline, the else branch below reads whatever the cache holds, even if this inmate
            // was never downloaded.
            if (this.HaveInternetWithoutAlert())
            {
                var isDataDownloaded = InmateDetail.IsinmateDetailDownloaded;
                // The cache path needs an inmate already marked downloaded and no refresh running;
                // a refresh sets IsBusy first, so it always takes the download branch. Example: a
                // first online visit has IsinmateDetailDownloaded false and downloads, while a
                // later visit reads the cache.
                if (isDataDownloaded && !IsBusy)
                {
                    try
                    {
                        if (!IsBusy)
                        {
                            // Posted to the main thread because the dialog touches the UI; this
                            // class never hides it.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                UserDialogs.Instance.ShowLoading("Loading...");
                            });
                        }

                        GetDataFromLocalCache();
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        DisplayMessageAsync("Error", ex.Message, "OK");
                    }
                    finally
                    {
                        IsBusy = false;
                        // Sent even after an error, so the view redraws its cards from whatever
                        // was loaded.
                        MessagingCenter.Instance.Send(this, "InitialiseDetailCardData");
                    }
                }
                else
                {
                    // This outer task only starts the five downloads and does not wait for them.
                    // Any order of completion is possible. Each works on the inmate shown now, so a
                    // move to another inmate meanwhile cannot file its results under that one.
                    var inmate = InmateDetail;
                    Task.Run(async () =>
                    {
                        // When a refresh has already set IsBusy, no loading dialog is shown here.
                        if (!IsBusy)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                UserDialogs.Instance.ShowLoading("Loading...");
                            });
                        }
                        // The photo task sets no flag and never calls SendMessage, so the card
                        // refresh does not wait for it, and any exception it meets is ignored.
                        _ = Task.Run(async () =>
                        {
                            try
                            {
                                var photo = await WebApi.GetPhoto(inmate.ImageID);
                                if (photo != null)
                                {
                                    // Stored before it is shown, so a cache read of the other
                                    // downloads cannot clear the photo after it is set.
                                    new InmateDetailData().UpsertInmatePhoto(photo);
                                    inmate.ImageBlob = photo.ImageBlob;
                                }
                            }
                            catch (Exception)
                            {

                            }
                        });

                         _ = Task.Run(async () =>
                        {
                            try
                            {
                                // Assigned through the property, so the bound list changes as soon
                                // as this one download returns, before the others finish.
                                inmateCharges = await WebApi.GetChargesByInmateID(inmate.InmateID);
                                new InmateDetailData().UpsertInmateCharges(inmateCharges, inmate.InmateID);
                                _isChargesLoaded = true;
                            }
                            catch (Exception)
                            {
                                // A failed download still sets its flag, so one failing call
                                // cannot keep SendMessage from proceeding; the view then shows
                                // what the cache already held.
                                _isChargesLoaded = true;
                            }
                            finally
                            {
                                // Runs on success and failure alike, and passes the inmate
                                // captured before the tasks started.
                                SendMessage(inmate);
                            }
                        });

                        _ = Task.Run(async () =>
                        {
                            try
                            {
                                inmateCourts = await WebApi.GetCourtDatesByInmateID(inmate.InmateID);
                                new InmateDetailData().UpsertInmateCourts(inmateCourts, inmate.InmateID);
                                _isCourtLoaded = true;
                            }
                            catch (Exception)
                            {
                                _isCourtLoaded = true;
                            }
                            finally
                            {
                                SendMessage(inmate);
                            }
                        });

                        _ = Task.Run(async () =>
                        {
                            try
                            {
                                inmateBonds = await WebApi.GetBondsByInmateID(inmate.InmateID);
                                new InmateDetailData().UpsertInmateBonds(inmateBonds, inmate.InmateID);
                                _isBondsLoaded = true;
                            }
                            catch (Exception)
                            {
                                _isBondsLoaded = true;
                            }
                            finally
                            {
                                SendMessage(inmate);
                            }
                        });

                        _ = Task.Run(async () =>
                        {
                            try
                            {
                                // Follows the same pattern as the other three lists: assign, store
                                // under the inmate's ID, set the flag, then report.
                                inmatePBRs = await WebApi.GetPBRByInmateID(inmate.InmateID);
                                new InmateDetailData().UpsertInmatePBR(inmatePBRs, inmate.InmateID);
                                _isPBRLoaded = true;
                            }
                            catch (Exception)
                            {
                                _isPBRLoaded = true;
                            }
                            finally
                            {
                                SendMessage(inmate);
                            }
                        });
                    });
                }
            }
            else
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.ShowLoading("Loading...");
                    });

                    GetDataFromLocalCache();
                }
                catch (Exception ex)
                {
                    DisplayMessageAsync("Error", ex.Message, "OK");
                }
                finally
                {
                    MessagingCenter.Instance.Send(this, "InitialiseDetailCardData");
                }
            }
        }

        /// <summary>
        /// Called by each of the four downloads when it finishes. Only the call that sees all four
        /// flags set goes on to refresh the view. The flags are read and cleared under a lock, so
        /// of two downloads finishing together only one passes the check.
        /// </summary>
        void SendMessage(Inmate inmate)
        {
            lock (_FlagLock)
            {

                // Example: charges, court and bonds are done and PBR is still running, so the
                // third caller sees false and returns; the PBR task's call then finds all four set
                // and proceeds.
                if (_isChargesLoaded
                    && _isCourtLoaded
                    && _isBondsLoaded
                    && _isPBRLoaded
                    )
                {
                    try
                    {
                        //Reset the value
                        _isChargesLoaded = false;
                        _isCourtLoaded = false;
                        _isBondsLoaded = false;
                        _isPBRLoaded = false;

                        // Reads the photo and all four lists back from the store, replacing the
                        // in-memory lists with the stored versions.
                        GetDataFromLocalCache();
                        // Marked and saved so the next online InitialiseDetailData call for this
                        // inmate reads the cache instead of downloading; this happens even when
                        // some downloads failed.
                        inmate.IsinmateDetailDownloaded = true;
                        InmateData inmateData = new InmateData();
                        inmateData.UpdateInmate(inmate);
                        MessagingCenter.Instance.Send(this, "InitialiseDetailCardData");
                    }
                    finally
                    {
                        // Cleared in finally, so a failing cache read or save still ends the busy
                        // state, though the exception still leaves the task.
                        IsBusy = false;
                    }
                }
            }
        }
        /// <summary>
        /// Looks up the current InmateDetail's photo by ImageID and its lists by InmateID; with no
        /// stored photo ImageBlob becomes null rather than keeping an older image.
        /// </summary>
        void GetDataFromLocalCache()
        {

            var data = new InmateDetailData();
            var picture = data.GetInmatePhoto(InmateDetail.ImageID);
            InmateDetail.ImageBlob = picture != null ? picture.ImageBlob : null;
            inmateCharges = data.GetAllCharges(InmateDetail.InmateID);
            inmateCourts = data.GetAllCourts(InmateDetail.InmateID);
            inmateBonds = data.GetAllBonds(InmateDetail.InmateID);
            inmatePBRs = data.GetAllPBR(InmateDetail.InmateID);

        }
        async void RefreshCommandExecute(Inmate inmate)
        {

            if (this.HaveInternetWithoutAlert())
            {
                // A second refresh while one runs is ignored.
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;
                InitialiseDetailData();
            }
            else
            {
                // Offline, busy stays true until the no-connection message is dismissed on the
                // main thread.
                IsBusy = true;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayMessageAsync("Information", "No Internet Connection.", "OK");
                    IsBusy = false;
                });

            }
        }
        /// <summary>
        /// Asks the view, through a message, to remove the picture card.
        /// </summary>
        private void CloseImageCommandExecute()
        {
            MessagingCenter.Instance.Send(this, "RemovePictureCard");
        }
        public void NextPrevious(Common.eMove Move)
        {
            if (_InmateDetail != null)
            {
                // Moves wrap at both ends. Example: with three inmates at index 2, Next picks
                // index 0, and at index 0 Previous picks the last. An inmate missing from the list
                // gives index -1, and Next then picks the first entry.
                if (InmateList.Count > 0)
                {
                    var index = InmateList.IndexOf(_InmateDetail);

                    switch (Move)
                    {
                        case Common.eMove.Next:
                            if (InmateList.Count - 1 == index)
                            {
                                InmateDetail = InmateList.First();
                            }
                            else
                            {
                                InmateDetail = InmateList[index + 1];
                            }
                            break;

                        case Common.eMove.Previous:
                            if (index == 0)
                            {
                                InmateDetail = InmateList.Last();
                            }
                            else
                            {
                                InmateDetail = InmateList[index - 1];
                            }
                            break;

                    }
                    // Loads detail for the newly chosen inmate, by cache or download as decided
                    // there.
                    InitialiseDetailData();
                }
            }
        }
        #endregion
    }
}
