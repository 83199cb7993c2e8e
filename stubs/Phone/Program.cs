// Stand-in for the phone and Xamarin.Forms' platform renderer: a console program that starts the
// app's own App, sends it start and appearing, lays its pages out at 360 x 640 and shows the screen
// as text after each command, once the app has gone quiet. Commands, one a line: tap N, type TEXT,
// pull, menu, back, show, quit. See the README.
using System;
using Phone;
using Xamarin.Forms;

PlatformServices.Init();
var app = MainThread.Invoke(() =>
{
    var created = new InmateRoster.App();
    created.PropertyChanged += (sender, e) =>
    {
        if (e.PropertyName == nameof(Application.MainPage))
        {
            MainThread.Post(() => created.MainPage.SendAppearing());
        }
    };
    created.SendStart();
    created.MainPage.SendAppearing();
    return created;
});
var screen = new Screen(app);
screen.Show();
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (!string.IsNullOrWhiteSpace(line))
    {
        screen.Run(line.Trim());
    }
}
