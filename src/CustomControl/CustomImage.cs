using System;
using Xamarin.Forms;

namespace InmateRoster.CustomControl
{
    /// <summary>
    /// An Image that raises Click when tapped.
    /// </summary>
    public class CustomImage : Image
    {
        public event EventHandler Click;

        public CustomImage()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Click?.Invoke(this, e);
            GestureRecognizers.Add(tap);
        }
    }
}
