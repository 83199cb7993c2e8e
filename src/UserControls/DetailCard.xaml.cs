/*
 * Builds a card view that always shows its description and shows the grid only when the
 * constructor's counter is zero.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InmateRoster.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailCard : ContentView
    {
        public DetailCard(int iCounter)
        {
            InitializeComponent();

            // Any nonzero counter, negative included, hides the grid.
            if (iCounter != 0)
            {
                DetailDescription.IsVisible = true;
                grdParent.IsVisible = false;
            }
            else
            {
                DetailDescription.IsVisible = true;
                grdParent.IsVisible = true;
            }
        }

    }
}
