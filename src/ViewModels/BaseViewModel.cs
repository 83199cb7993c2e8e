using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using InmateRoster.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace InmateRoster.ViewModels
{
    /// <summary>
    /// Change notification, the web service and the network checks shared by the view models. The
    /// network checks show no alert; their callers show their own.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public WebAPICalls WebApi { get; } = new WebAPICalls();

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }
            backingStore = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        public bool DoIHaveInternet()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        public bool HaveInternetWithoutAlert()
        {
            return DoIHaveInternet();
        }

        public Task<bool> HaveInternet()
        {
            return Task.FromResult(DoIHaveInternet());
        }

        /// <summary>
        /// Shows the alert on the main thread without waiting for it; callable from any thread.
        /// </summary>
        public void DisplayMessage(string title, string message, string cancel)
        {
            Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert(title, message, cancel));
        }

        /// <summary>
        /// Shows the alert on the main thread and completes when it is dismissed.
        /// </summary>
        public Task DisplayMessageAsync(string title, string message, string cancel)
        {
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, cancel));
        }
    }
}
