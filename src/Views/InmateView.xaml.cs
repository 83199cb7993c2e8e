/*
 * Code-behind for an inmate page: construction sets InmateViewModel's page type and loads inmates,
 * and each search-box edit refilters.
 */
using InmateRoster.Abstraction.Enums;
using InmateRoster.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InmateRoster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InmateView : ContentPage
    {
        InmateView ()
        {           
            InitializeComponent ();
        }
        /// <summary>
        /// Chaining to this() runs InitializeComponent before InmateViewModel is touched.
        /// </summary>
        public InmateView(ePageType ePageType) : this()
        {
            InmateViewModel.PageType = ePageType;
            InmateViewModel.LoadInmates();
        }

        void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // NewTextValue is the whole entry text, not the change.
            InmateViewModel.FilterList(e.NewTextValue);
        }
    }
}
