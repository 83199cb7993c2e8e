// Stand-in for the Acr.UserDialogs package's loading dialog: it keeps the text of the dialog that is
// up, for the phone stand-in to show. Called members only.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// The text of the loading dialog that is up, or null.
        /// </summary>
        public string LoadingText { get; private set; }

        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            if (show)
            {
                ShowLoading(title);
            }
            return new LoadingDialog(this);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            LoadingText = title ?? string.Empty;
        }

        public void HideLoading()
        {
            LoadingText = null;
        }

        class LoadingDialog : IDisposable
        {
            readonly UserDialogs _Dialogs;

            public LoadingDialog(UserDialogs dialogs)
            {
                _Dialogs = dialogs;
            }

            public void Dispose() => _Dialogs.HideLoading();
        }
    }
}
