// Plays the phone: sets the modem stand-in's state, opens the main page and acts as its user.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Nokia.FTD;
using Nokia.FTD.ViewModels;
using Nokia.FTD.Views;
using Windows.System;

var device = FtdCellularBridge.GetInstance();
// Arguments containing '=' set the device state before the page opens, and all the others are
// actions run in order afterwards, e.g. "LteBandsLocked=5 select:1 back".
var actions = args.Where(arg => !arg.Contains('=')).ToList();
// Split with a count of 2 keeps any later '=' inside the value.
foreach (var pair in args.Except(actions).Select(arg => arg.Split('=', 2)))
{
    if (pair[0] == "Groups")
    {
        // The value holds "id:name" pairs separated by ';', so "1:Serving cell;7:Neighbour cells"
        // gives two groups with Ids 1 and 7.
        device.DeviceGroups = pair[1].Split(';').Select(group => group.Split(':', 2))
            .Select(group => new Group { Id = int.Parse(group[0]), Name = group[1] }).ToList();
    }
    else if (pair[0] == "Apps")
    {
        // Adds a URI scheme that Launcher.LaunchUriAsync then treats as installed.
        Launcher.InstalledSchemes.Add(pair[1]);
    }
    else
    {
        // Any other key names a bridge property, and an unknown name makes GetProperty return
        // null, so the next line throws.
        var property = typeof(FtdCellularBridge).GetProperty(pair[0]);
        // Nullable masks convert to their underlying type, e.g. "FtdCaps=3" becomes ulong 3 before
        // it is stored in the ulong? property.
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        property.SetValue(device, Convert.ChangeType(pair[1], type));
    }
}

// Constructing the Application sets Application.Current, which PressBack and Show read.
new Application();
var page = new MainPage();
page.Open(new Uri("/FTDComponent;component/Views/MainPage.xaml", UriKind.Relative));
Show("opened");
foreach (var action in actions)
{
    // "select:N" sets the list's index, and Substring(7) skips the "select:" prefix.
    if (action.StartsWith("select:"))
    {
        ((ListBox)page.FindName("GroupListBox")).SelectedIndex = int.Parse(action.Substring(7));
    }
    else if (action == "settings")
    {
        // The tests show that this first menu item opens the settings page.
        page.ApplicationBar.MenuItems[0].Tap();
    }
    else if (action == "launch")
    {
        ((Grid)page.FindName("WarningGrid")).Children.OfType<Button>().First().Tap();
    }
    else if (action == "back")
    {
        page.PressBack();
    }
    Show(action);
}

void Show(string step)
{
    var settings = SettingsModel.GetInstance();
    var list = (ListBox)page.FindName("GroupListBox");
    Console.WriteLine("== " + step);
    Console.WriteLine("title: " + ((TextBlock)page.FindName("ApplicationTitle")).Text);
    Console.WriteLine("warning: " + ((Grid)page.FindName("WarningGrid")).Visibility);
    Console.WriteLine("group list: " + ((Grid)page.FindName("ContentGrid")).Visibility);
    Console.WriteLine("app bar: " + (page.ApplicationBar.IsVisible ? "Visible" : "Collapsed"));
    foreach (GroupViewItem item in list.ItemsSource)
    {
        Console.WriteLine("group " + item.Id + ": " + item.Name);
    }
    Console.WriteLine("LTE bands: available 0x{0:X}, locked 0x{1:X}", settings.LTEAvailableBandsMask, settings.LTELockedBandsMask);
    Console.WriteLine("UMTS bands: available 0x{0:X}, locked 0x{1:X}", settings.UMTSAvailableBandsMask, settings.UMTSLockedBandsMask);
    Console.WriteLine("FTD caps: " + settings.wmrilFtdCaps + ", NVI version: " + settings.nviCurrentDeviceVersion);
    Console.WriteLine("address: " + page.NavigationService.CurrentSource);
    Console.WriteLine("device session: " + (device.IsOpen ? "open" : "closed"));
    Console.WriteLine("application: " + (Application.Current.Terminated ? "ended" : "running"));
}
