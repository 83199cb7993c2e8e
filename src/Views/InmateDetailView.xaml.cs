/*
 * Shows one inmate's details and lets the user step through a list of inmates. The public
 * constructor hands the inmate and list to the view model, then asks it to load. The view model
 * reports a finished load through the MessagingCenter message "InitialiseDetailCardData", and the
 * handler rebuilds the Charges, Bonds, Court and PBR cards on the main thread. Each load path
 * subscribes before it starts a load, and the handler removes the subscription after a successful
 * run. Tapping the photo overlays a full-size picture card, which its close event or the Android
 * back button removes; while it is shown, size changes leave the inline photo alone.
 */
using Acr.UserDialogs;
using InmateRoster.Abstraction.Model;
using InmateRoster.CustomControl;
using InmateRoster.UserControls;
using InmateRoster.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InmateRoster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InmateDetailView : ContentPage
    {
        #region Variables

        /// <summary>
        /// True while a PictureCard overlay is in the grid; OnSizeAllocated and OnBackButtonPressed
        /// both read it.
        /// </summary>
        private bool isPicturePopedUp;

        #endregion

        #region Constructor

        /// <summary>
        /// The public constructor chains here, so the XAML elements, including the view model it
        /// uses, exist before any of them are touched.
        /// </summary>
        InmateDetailView()
        {
            InitializeComponent();
        }

        public InmateDetailView(Inmate inmate, System.Collections.Generic.List<Inmate> inmateList) : this()
        {
            // The inmate and list must be set before InitialiseDetailData runs below, because the
            // load works from them.
            inmateDetailViewModel.InmateDetail = inmate;
            inmateDetailViewModel.InmateList = inmateList;
            // Subscribing before the load starts means the completion message cannot be sent
            // before anyone is listening.
            MessagingCenter.Instance.Subscribe<InmateDetailViewModel>(this, "InitialiseDetailCardData", InitialiseDetailCardData);
            // Attached before the first load, so a later pull-to-refresh that raises IsBusy can
            // re-subscribe the card handler.
            inmateDetailViewModel.PropertyChanged += InmateDetailViewModel_PropertyChanged;
            inmateDetailViewModel.InitialiseDetailData();
        }

        #endregion

        #region Methods
        //Populate Charges, Bonds, Court & Pbrs
        private void InitialiseDetailCardData(InmateDetailViewModel inmateViewModel)
        {
            // The message may arrive from a background thread, and the StackLayouts and frames may
            // only be changed on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // clear current Detail cards
                    sParentdetailChargesCard.Children.Clear();
                    sParentdetailinmateBondCard.Children.Clear();
                    sParentdetailinmateCourtCard.Children.Clear();
                    sParentdetailinmatePBRsCard.Children.Clear();

                    // make parent card visibility false to begin with
                    fParentdetailChargesCard.IsVisible = false;
                    fParentdetailinmateBondCard.IsVisible = false;
                    fParentdetailinmateCourtCard.IsVisible = false;
                    fParentdetailinmatePBRsCard.IsVisible = false;

                    // Show Charges Data
                    int iCounter = 0;
                    // A null or empty list leaves its section hidden with no cards, so a section
                    // appears only when it has at least one entry.
                    if (inmateDetailViewModel.inmateCharges != null && inmateDetailViewModel.inmateCharges.Count > 0)
                    {
                        fParentdetailChargesCard.IsVisible = true;
                        foreach (InmateCharge inmateCharge in inmateDetailViewModel.inmateCharges)
                        {
                            // Each card gets its zero-based position within its own section; the
                            // counter is reset to 0 before every section.
                            DetailCard detailCard = new DetailCard(iCounter);
                            detailCard.BindingContext = new DetailCardModel()
                            {
                                DescriptionHeader = "Charges(" + inmateDetailViewModel.inmateCharges.Count.ToString() + ")",
                                Description = " >>"+ inmateCharge.Charge
                            };
                            sParentdetailChargesCard.Children.Add(detailCard);
                            iCounter++;
                        }
                    }

                    // Show Bond Data
                    iCounter = 0;
                    if (inmateDetailViewModel.inmateBonds != null && inmateDetailViewModel.inmateBonds.Count > 0)
                    {
                        fParentdetailinmateBondCard.IsVisible = true;
                        foreach (InmateBond inmateBond in inmateDetailViewModel.inmateBonds)
                        {
                            DetailCard detailCard = new DetailCard(iCounter);
                            detailCard.BindingContext = new DetailCardModel()
                            {
                                DescriptionHeader = "Bonds(" + inmateDetailViewModel.inmateBonds.Count.ToString() + ")",
                                Description = "$"+ inmateBond.BondAmount.ToString()
                            };
                            sParentdetailinmateBondCard.Children.Add(detailCard);
                            iCounter++;
                        }
                    }

                    // Show Court Data
                    iCounter = 0;
                    if (inmateDetailViewModel.inmateCourts != null && inmateDetailViewModel.inmateCourts.Count > 0)
                    {
                        fParentdetailinmateCourtCard.IsVisible = true;
                        foreach (InmateCourt inmateCourt in inmateDetailViewModel.inmateCourts)
                        {
                            DetailCard detailCard = new DetailCard(iCounter);
                            detailCard.BindingContext = new DetailCardModel()
                            {
                                DescriptionHeader = "Court(" + inmateDetailViewModel.inmateCourts.Count.ToString() + ")",
                                Description = " >>"+ inmateCourt.CourtName
                            };
                            sParentdetailinmateCourtCard.Children.Add(detailCard);
                            iCounter++;
                        }
                    }

                    // Show Pbrs Data
                    iCounter = 0;
                    if (inmateDetailViewModel.inmatePBRs != null && inmateDetailViewModel.inmatePBRs.Count > 0)
                    {
                        fParentdetailinmatePBRsCard.IsVisible = true;
                        foreach (InmatePBR inmatePbr in inmateDetailViewModel.inmatePBRs)
                        {
                            DetailCard detailCard = new DetailCard(iCounter);
                            detailCard.BindingContext = new DetailCardModel()
                            {
                                DescriptionHeader = "PBR(" + inmateDetailViewModel.inmatePBRs.Count.ToString() + ")",
                                Description = "$" + inmatePbr.PBRAmount.ToString()
                            };
                            sParentdetailinmatePBRsCard.Children.Add(detailCard);
                            iCounter++;
                        }
                    }

                    // hide loading
                    if(!IsBusy)
                    {
                        // This tests the page's own IsBusy property, not the view model's, and
                        // closes the loading dialog only when that is false.
                        UserDialogs.Instance.HideLoading();
                    }

                    // The handler removes its own subscription after a successful run. Next,
                    // Previous, the constructor and a pull (when IsBusy turns true) subscribe
                    // again before each load. If an exception is thrown, this line is skipped
                    // and the subscription stays in place.
                    MessagingCenter.Instance.Unsubscribe<InmateDetailViewModel>(this, "InitialiseDetailCardData");
                }
                catch(Exception error)
                {
                    // A failure here leaves whatever cards were already cleared or added on screen
                    // and shows the exception message.
                    DisplayAlert("Error", error.Message, "OK");
                }
            });
        }

        // Pull to refresh sets IsBusy before it loads again: subscribe then so detail cards will be populated again
        private void InmateDetailViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the change to true re-subscribes; the later change back to false is ignored.
            if (e.PropertyName == nameof(InmateDetailViewModel.IsBusy) && inmateDetailViewModel.IsBusy)
            {
                MessagingCenter.Instance.Subscribe<InmateDetailViewModel>(this, "InitialiseDetailCardData", InitialiseDetailCardData);
            }
        }

        //Go to Next Inmate
        private void Next_Click(object sender, EventArgs e)
        {
            try
            {
                // Subscribe with messaging center so detail card will be populated with new inmate 
                MessagingCenter.Instance.Subscribe<InmateDetailViewModel>(this, "InitialiseDetailCardData", InitialiseDetailCardData);
                // NextPrevious moves within InmateList, and the subscription set just above
                // catches the completion message it leads to.
                inmateDetailViewModel.NextPrevious(Helpers.Common.eMove.Next);
            }
            catch(Exception error)
            {
                DisplayAlert("Error", error.Message, "OK");
            }
            
        }

        //Go to Previous Inmate
        private void Previous_Click(object sender, EventArgs e)
        {
            try
            {
                // Subscribe with messaging center so detail card will be populated with new inmate 
                MessagingCenter.Instance.Subscribe<InmateDetailViewModel>(this, "InitialiseDetailCardData", InitialiseDetailCardData);
                // Mirrors Next_Click but moves backward through the same list.
                inmateDetailViewModel.NextPrevious(Helpers.Common.eMove.Previous);
            }
            catch(Exception error)
            {
                DisplayAlert("Error", error.Message, "OK");
            }
            
        }

        // Show Inmate Image in full size on image card in center of page
        private void InmateImage_Tapped(object sender, EventArgs e)
        {
            // With no image data, nothing is added and the flag stays false.
            if (inmateDetailViewModel.InmateDetail.ImageBlob != null)
            {
                isPicturePopedUp = true;
                // The card gets the raw image data directly rather than the sized inline image.
                PictureCard pictureCard = new PictureCard(inmateDetailViewModel.InmateDetail.ImageBlob);
                pictureCard.CloseImageClick += PictureCard_CloseImageClick;

                // The card is placed at row 0, column 0 and spans two rows so it covers that part
                // of the page.
                InmateDetailGrid.Children.Add(pictureCard, 0, 0);
                Grid.SetRowSpan(pictureCard, 2);
            }
        }

        // allow user to close image card on tap
        void PictureCard_CloseImageClick(object sender, EventArgs e)
        {
            // The first PictureCard among the grid children is taken; if none is found the flag is
            // left as it was.
            PictureCard pictureCard = InmateDetailGrid.Children.OfType<PictureCard>().FirstOrDefault();
            if(pictureCard != null)
            {
                InmateDetailGrid.Children.Remove(pictureCard);
                isPicturePopedUp = false;
            }
        }

        // Initialise Inmate Details after setting height and width of Inmate Image
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // While the overlay is up, layout passes must not resize or reload the inline photo
            // underneath.
            if(isPicturePopedUp)
            {
                return;
            }

            if (width == -1)
            {
                // iOS fix as this function gets called twice and when width is -1 screen is blank so dont have to process it
                return;
            }

            // The WidthRequest check skips repeated layout passes at an unchanged width, so the
            // image is reloaded only when the width really changes.
            if (BindingContext is InmateDetailViewModel && InmateImage.IsVisible && InmateImage.WidthRequest != width)
            {
                InmateImage.CustomWidth = width;
                // The photo keeps a 4:3 shape at full page width, e.g. a width of 360 gives a
                // height of 270.
                InmateImage.CustomHeight = width * 0.75;
                InmateImage.WidthRequest = width;
                InmateImage.HeightRequest = width * 0.75;

                // Reload is called after both the custom size and the requested size are set, so
                // it uses the new dimensions.
                InmateImage.ReloadImage();
            }
        }

        // support back button in Android
        protected override bool OnBackButtonPressed()
        {
            // if full image is being shown then remove image card from grid and show inmate detail page
            if (isPicturePopedUp)
            {
                // Same lookup as PictureCard_CloseImageClick, so back acts like tapping close.
                PictureCard pictureCard = InmateDetailGrid.Children.OfType<PictureCard>().FirstOrDefault();
                if (pictureCard != null)
                {
                    InmateDetailGrid.Children.Remove(pictureCard);
                    isPicturePopedUp = false;

                    // Returning true consumes the back press, so only the overlay closes and the
                    // page stays.
                    return true;
                }
            }

            // False lets the platform handle back as usual, leaving this page.
            return false;
        }

        #endregion
    }
}
