/*
 * Page code-behind whose XAML is compiled at build time and loaded by its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InmateRoster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailView : ContentPage
    {
        public MasterDetailView()
        {
            // Builds the page's controls from its XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
