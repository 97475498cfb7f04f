/*
 * xUnit tests that drive MainPage through the stubs and check what the user would see. The
 * constructor resets the shared bridge to one known device state and empties the installed
 * schemes. Open builds a fresh Application and page and opens the main page. The assertions read
 * back named controls, the app bar, the navigation address, the shared SettingsModel and the
 * bridge. Because the bridge and SettingsModel are singletons, values left by one Open are still
 * there for a later one, which the test of failed reads relies on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Nokia.FTD;
using Nokia.FTD.ViewModels;
using Nokia.FTD.Views;
using Windows.System;
using Xunit;

// One class, so the tests that share SettingsModel, the modem and Application.Current run one at a time.
public class MainPageTests
{
    /// <summary>
    /// Both are singletons, so assigning to them changes state for every test.
    /// </summary>
    private readonly FtdCellularBridge device = FtdCellularBridge.GetInstance();
    private readonly SettingsModel settings = SettingsModel.GetInstance();

    /// <summary>
    /// xUnit builds a new instance of the class for each test, so this reset runs before every one.
    /// </summary>
    public MainPageTests()
    {
        device.OperatorName = "Elisa";
        device.DeviceGroups = new List<Group> { new Group { Id = 1, Name = "Serving cell" }, new Group { Id = 7, Name = "Neighbour cells" } };
        device.LteBandsAvailable = 0x15;
        device.LteBandsLocked = 0x5;
        device.UmtsBandsAvailable = 0xB;
        device.UmtsBandsLocked = 0x1;
        device.FtdCaps = 3;
        device.NviVersion = "12";
        device.RegistryName = "FTD Service";
        Launcher.InstalledSchemes.Clear();
    }

    private static MainPage Open()
    {
        new Application();
        var page = new MainPage();
        // The first Navigate finds no current address and pushes nothing, and Open then pushes
        // "/Previous.xaml". The back stack therefore holds one entry, and the first test's
        // CanGoBack false requires the main page to have removed it.
        page.NavigationService.Navigate(new Uri("/Previous.xaml", UriKind.Relative));
        page.Open(new Uri("/FTDComponent;component/Views/MainPage.xaml", UriKind.Relative));
        return page;
    }

    private static string[] Listed(MainPage page)
    {
        // Each item is formatted as "Id:Name", e.g. "7:Neighbour cells".
        return ((ListBox)page.FindName("GroupListBox")).ItemsSource.Cast<GroupViewItem>().Select(item => item.Id + ":" + item.Name).ToArray();
    }

    [Fact]
    public void OpeningShowsTheDeviceBehindTheWarning()
    {
        var page = Open();

        Assert.Equal("Elisa", ((TextBlock)page.FindName("ApplicationTitle")).Text);
        Assert.Equal(new[] { "1:Serving cell", "7:Neighbour cells" }, Listed(page));
        Assert.Equal(Visibility.Visible, ((Grid)page.FindName("WarningGrid")).Visibility);
        Assert.Equal(Visibility.Collapsed, ((Grid)page.FindName("ContentGrid")).Visibility);
        Assert.False(page.ApplicationBar.IsVisible);
        // These are the constructor's values: LTE 0x15 and 0x5, UMTS 0xB and 0x1, and caps 3.
        Assert.Equal(new ulong[] { 0x15, 0x5, 0xB, 0x1, 3 }, new[] { settings.LTEAvailableBandsMask, settings.LTELockedBandsMask, settings.UMTSAvailableBandsMask, settings.UMTSLockedBandsMask, settings.wmrilFtdCaps });
        Assert.Equal("12", settings.nviCurrentDeviceVersion);
        Assert.True(device.IsOpen);
        Assert.False(page.NavigationService.CanGoBack);
    }

    [Fact]
    public void AFailedOperatorNameReadStillOpensThePage()
    {
        // A null name makes GetOperatorNameAsync throw KeyNotFoundException.
        device.OperatorName = null;

        var page = Open();

        Assert.Equal(new[] { "1:Serving cell", "7:Neighbour cells" }, Listed(page));
        Assert.True(device.IsOpen);
    }

    [Theory]
    [InlineData("FTD Service", "mmo-ftdapp", true)]
    [InlineData("Other Service", "mmo-ftdapp", false)]
    [InlineData(null, "mmo-ftdapp", false)]
    [InlineData("FTD Service", "other-app", false)]
    public void LaunchEndsTheAppOrShowsTheGroupsReadAgain(string registryName, string installed, bool launched)
    {
        device.RegistryName = registryName;
        // Per the rows, only the registry name "FTD Service" together with the installed scheme
        // "mmo-ftdapp" counts as a launch.
        Launcher.InstalledSchemes.Add(installed);
        var page = Open();
        // GetGroupsAsync hands out this same list, so the added group appears only if the groups
        // are read again. The expected count of 3 when not launched shows that they are, and 2
        // shows that they are not.
        device.DeviceGroups.Add(new Group { Id = 9, Name = "Added" });

        ((Grid)page.FindName("WarningGrid")).Children.OfType<Button>().Single().Tap();

        Assert.Equal(launched, Application.Current.Terminated);
        Assert.Equal(launched ? Visibility.Visible : Visibility.Collapsed, ((Grid)page.FindName("WarningGrid")).Visibility);
        Assert.Equal(launched ? Visibility.Collapsed : Visibility.Visible, ((Grid)page.FindName("ContentGrid")).Visibility);
        Assert.Equal(!launched, page.ApplicationBar.IsVisible);
        Assert.Equal(launched ? 2 : 3, Listed(page).Length);
    }

    [Fact]
    public void TappingAGroupOpensItsItems()
    {
        var page = Open();
        var list = (ListBox)page.FindName("GroupListBox");

        // Index 1 is the group with Id 7, hence the "?id=7" ending, and the index is expected back
        // at -1 afterwards.
        list.SelectedIndex = 1;

        Assert.Equal("/FTDComponent;component/Views/ItemListPage.xaml?id=7", page.NavigationService.CurrentSource.OriginalString);
        Assert.Equal(-1, list.SelectedIndex);
    }

    [Fact]
    public void TheSettingsItemOpensSettings()
    {
        var page = Open();

        page.ApplicationBar.MenuItems[0].Tap();

        Assert.Equal(SettingsModel.SETTINGS_PAGE_URI, page.NavigationService.CurrentSource);
    }

    [Fact]
    public void BackClosesTheSessionAndEndsTheApp()
    {
        var page = Open();

        // The back stack was emptied on open, so there is nothing to go back to and PressBack
        // terminates the app.
        page.PressBack();

        Assert.False(device.IsOpen);
        Assert.True(Application.Current.Terminated);
    }

    [Fact]
    public void FailedOrSkippedReadsKeepTheEarlierValues()
    {
        Open();
        // In the expected values only wmrilFtdCaps takes its new value, 0. The LTE available mask
        // keeps 0x15 although it was changed to 0xFF, and the UMTS mask and NVI version keep 0xB
        // and "12".
        device.FtdCaps = 0;
        device.UmtsBandsAvailable = 0xFF;
        device.NviVersion = "13";
        device.LteBandsAvailable = 0xFF;
        // A null mask makes its .Value read in the bridge throw, as a failed modem read would.
        device.LteBandsLocked = null;

        Open();

        Assert.Equal(new ulong[] { 0x15, 0x5, 0xB, 0x1, 0 }, new[] { settings.LTEAvailableBandsMask, settings.LTELockedBandsMask, settings.UMTSAvailableBandsMask, settings.UMTSLockedBandsMask, settings.wmrilFtdCaps });
        Assert.Equal("12", settings.nviCurrentDeviceVersion);
    }

    [Fact]
    public void OnlyTheAvailableMasksRaisePropertyChanged()
    {
        var changed = new List<string>();
        PropertyChangedEventHandler handler = (sender, e) => changed.Add(e.PropertyName);
        settings.PropertyChanged += handler;

        Open();
        settings.PropertyChanged -= handler;

        // Open also sets the locked masks, yet they are absent here. The two public fields can
        // never appear, because they bypass Set.
        Assert.Equal(new[] { "OperatorName", "LTEAvailableBandsMask", "UMTSAvailableBandsMask" }, changed);
    }
}
