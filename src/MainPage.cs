/*
 * The page fills the shared SettingsModel singleton from the FtdCellularBridge singleton and shows
 * the cellular groups as a list. The constructor reads the capabilities synchronously, then starts
 * the operator-name, group and band reads as async void calls that are not awaited, so they finish
 * in no fixed order and each one only logs its own failure. The UMTS band and NVI version reads
 * run only when the capabilities value is nonzero. Choosing a group opens the item list page for
 * that group's id, and the button launches an external field-test app by URI, closing this app
 * when the launch succeeds.
 */
using Nokia.FTD.ViewModels;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using System.Threading.Tasks;
using Windows.System;


namespace Nokia.FTD.Views
{
    /* Defines the app's main page to be displayed when the application is window visible state. */
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();

            // Sets the DataContext of the application, 
            // it is used to view the MainPage
            this.ApplicationTitle.DataContext = SettingsModel.GetInstance();

            // The constructor keeps running as soon as this call reaches its first await, so
            // OperatorName is filled in after the page has been built.
            UpdateOperatorName();

            // Settings menu navigation
            var settingsMenuItem = this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;
            settingsMenuItem.Click += (sender, e) => { NavigationService.Navigate(SettingsModel.SETTINGS_PAGE_URI); };

            // This call runs synchronously, so wmrilFtdCaps is set before the check below. If the
            // read throws, the field keeps whatever value it already had.
            GetWmrilFtdCaps();

            // Both calls start here and then overlap with each other and with the rest of the
            // constructor.
            UpdateGroups();
            UpdateLteBands();

            var settings = SettingsModel.GetInstance();
            
            if (settings.wmrilFtdCaps != 0UL)
            {
                UpdateUmtsBands();
                
                // NVI values are written / read only using WMRIL, not NDISUIO
                GetNviVersionInfo();
            }
        }

        private void UpdateDataContext()
        {
            // A fresh GroupModel with new GroupViewItem wrappers is built on every call, and
            // assigning it replaces the page's whole DataContext.
            var groupModel = new GroupModel();

            // Note: must create own group list otherwise set style is not updated
            var ftdCell = FtdCellularBridge.GetInstance();
            // The groups come from the bridge's Groups property, not from a return value, so this
            // depends on GetGroupsAsync having filled that property first. If it is null, an empty
            // model is still bound.
            var groups = ftdCell.Groups;
            if (groups != null)
            {
                foreach (var group in groups)
                {
                    groupModel.Groups.Add(new GroupViewItem(group));
                }
            }

            this.DataContext = groupModel;
        }

        private async void UpdateOperatorName()
        {
            try
            {
                var ftdCell = FtdCellularBridge.GetInstance();
                var settings = SettingsModel.GetInstance();
                settings.OperatorName = await ftdCell.GetOperatorNameAsync();
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to get operator name: " + e);
            }
        }

        private async void UpdateGroups()
        {
            try
            {
                var ftdCell = FtdCellularBridge.GetInstance();
                await ftdCell.GetGroupsAsync();
                // This runs only after GetGroupsAsync has completed without throwing. On failure
                // the previous DataContext stays in place.
                UpdateDataContext();
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to get groups: " + e);
            }
        }

        private async void UpdateLteBands()
        {
            try
            {
                var ftdCell = FtdCellularBridge.GetInstance();

                var availableLteBands = await ftdCell.GetLTEBandsAvailableAsync();
                // The two reads are awaited one after the other. If either one throws, neither
                // mask is stored.
                var lockedLteBands    = await ftdCell.GetLteBandsLockedAsync();

                SettingsModel.GetInstance().LTEAvailableBandsMask = availableLteBands;

                // Events are suppressed only while the locked mask is assigned, so its change is
                // not reported as it is loaded from the device. The available mask above is set
                // with events on.
                SettingsModel.GetInstance().SuppressEvents        = true;
                SettingsModel.GetInstance().LTELockedBandsMask    = lockedLteBands;
                SettingsModel.GetInstance().SuppressEvents        = false;
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to get LTE bands: " + e);
            }
        }

        private async void UpdateUmtsBands()
        {
            try
            {
                // NOTE: GSM band enumeration difference in ME data
                var ftdCell = FtdCellularBridge.GetInstance();
                var availableUmtsBands = await ftdCell.GetUMTSBandsAvailableAsync();
                var lockedUmtsBands    = await ftdCell.GetUMTSBandsLockedAsync();

                SettingsModel.GetInstance().UMTSAvailableBandsMask = availableUmtsBands;

                // The same suppression pattern as for the LTE locked mask is used here.
                SettingsModel.GetInstance().SuppressEvents       = true;
                SettingsModel.GetInstance().UMTSLockedBandsMask  = lockedUmtsBands;
                SettingsModel.GetInstance().SuppressEvents       = false;
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to get UMTS bands: " + e);
            }
        }

        private void GetWmrilFtdCaps()
        {
            try
            {
                var ftdCell = FtdCellularBridge.GetInstance();
                var wmrilFtdCaps = ftdCell.GetWMRilFtdCapsSync();
                SettingsModel.GetInstance().wmrilFtdCaps = wmrilFtdCaps;
            }
            catch (Exception e)
            {
                Debug.WriteLine("WMRIL does supports only original FTD capabilities: " + e);
            }
        }

        private async void GetNviVersionInfo()
        {
            try
            {
                var ftdCell = FtdCellularBridge.GetInstance();
                var nviCurDeviceVersion = await ftdCell.GetNVIVersionInfoAsync();
                SettingsModel.GetInstance().nviCurrentDeviceVersion = nviCurDeviceVersion;
            }
            catch (Exception e)
            {
                Debug.WriteLine("Failed to read nvi version info: " + e);
            }
        }

        // When a selection is made, navigate to the associated page and 
        // reset the selected item to null (no selection). Pass the selected
        // item's index in the navigation uri to provide access to the 
        // item that the user selected.
        private void GroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = sender as ListBox;
            // Setting SelectedIndex to -1 at the end of this handler raises SelectionChanged
            // again. This guard ends that second call without navigating.
            if (list.SelectedIndex < 0)
            {
                return;
            }

            var selectedObject = list.SelectedItem as GroupViewItem;
            if (selectedObject != null)
            {
                // The group's Id is passed to ItemListPage as the id query parameter. For example,
                // Id 3 gives "...ItemListPage.xaml?id=3".
                var uri = "/FTDComponent;component/Views/ItemListPage.xaml?id=" + selectedObject.Id;
                this.NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            }
            // Reset selected ListBoxItem
            list.SelectedIndex = -1;
        }

        // When page is navigated to set data context to selected item in list.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Lock screen always on while app is running
            var ftdCell = FtdCellularBridge.GetInstance();
            ftdCell.Init();

            // Remove BackEntry otherwise previous page could be shown if Back hardware key is pressed
            if (this.NavigationService.CanGoBack)
            {
                // Only the most recent back-stack entry is removed on each arrival at this page.
                this.NavigationService.RemoveBackEntry();
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // Lock screen always on while app is running
            var ftdCell = FtdCellularBridge.GetInstance();
            // The base handler runs first, and e is not cancelled, so the back press still closes
            // the page after Deinit.
            ftdCell.Deinit();
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            var result = await LaunchFieldTestAppAsync();
            // A successful launch ends this app. Otherwise the warning is hidden, the content and
            // app bar are shown, and the groups are reloaded.
            if (true == result)
            {
                Application.Current.Terminate();
            }
            else
            {
                WarningGrid.Visibility = Visibility.Collapsed;
                ContentGrid.Visibility = Visibility.Visible;
                this.ApplicationBar.IsVisible = true;
                UpdateGroups();
            }
        }

        private async Task<bool> LaunchFieldTestAppAsync()
        {
            bool retVal = false;
            bool regNameResult = false;
            bool correctService = false;

            var ftdCell = FtdCellularBridge.GetInstance();
            string registryName = "";
            
            // The name is returned through the ref parameter. Its value is examined only when the
            // read reports success.
            regNameResult = ftdCell.ReadFTDServiceRegistryName(ref registryName);
            if (true == regNameResult)
            {
                switch (registryName)
                {
                    // Only this exact, case-sensitive string counts as the right service. Any
                    // other name leaves the launch skipped and the result false.
                    case "FTD Service":
                        correctService = true;
                        break;

                    default:
                        correctService = false;
                        break;
                }

                if (true == correctService)
                {
                    try
                    {
                        // LaunchUriAsync resolves to false when no app handles the scheme. An
                        // exception is logged below and leaves retVal false.
                        retVal = await Launcher.LaunchUriAsync(new Uri("mmo-ftdapp:"));

                        if (retVal == true)
                        {
                            Debug.WriteLine("FieldTest app launched successfully");
                        }
                        else
                        {
                            Debug.WriteLine("FieldTest app launch failed");
                        }
                    }

                    catch (Exception ex)
                    {
                        Debug.WriteLine("Exception happened, error: " + ex);
                    }
                }
                else
                {
                    Debug.WriteLine("FTD3 application is not available");
                }
            }
            else
            {
                Debug.WriteLine("FTD service registry read failed. FTD3 application is not available.");
            }
            // The result is true only when the registry read succeeded, the name matched and the
            // launcher reported success.
            return retVal;
        }
    }
}
