/*
 * A content page with no logic of its own, built wholly from its XAML markup.
 */
using Xamarin.Forms;

namespace InmateRoster
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
