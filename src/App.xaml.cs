using InmateRoster.Abstraction;
using InmateRoster.Abstraction.Model;
using InmateRoster.Helpers;
using InmateRoster.Views;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InmateRoster
{
    public partial class App : Application
    {
        private void CreateDatabseFile()
        {
            // The database file lives in the app's private data directory, so it persists between
            // launches.
            var dbPath = Path.Combine(FileSystem.AppDataDirectory, "InmateRosterDB");
            DBAccess.Instance.Init(dbPath);
        }

        public App()
        {
            InitializeComponent();
            // This must run before the DBAccess query below, which reads from this database.
            CreateDatabseFile();
            if (Settings.SelectedAgency == null)
            {
                MainPage = new AgencyListView();
            }
            else
            {
                // The stored agency is matched against Customers.MobileUserName, and that record's
                // name is copied into Settings; with no such record the stored name stays.
                var customer = DBAccess.Instance.GetRecords<Customers>(c => c.MobileUserName == Settings.SelectedAgency).FirstOrDefault();
                Settings.SelectedAgencyName = customer?.CustomerName ?? Settings.SelectedAgencyName;
                MainPage = new MasterDetailPageView();
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
