/*
 * Holds the operator name and the LTE and UMTS band masks for the settings page in one shared
 * instance reached through GetInstance. Each property setter stores its value through Set, which
 * raises PropertyChanged with the setter's property name unless SuppressEvents is true. The two
 * public fields wmrilFtdCaps and nviCurrentDeviceVersion bypass Set, so changing them never raises
 * the event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Nokia.FTD.ViewModels
{
    /* The settings shown on the settings page, one instance for the whole app. */
    public class SettingsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The address uses the same "/Assembly;component/Path" form as the main page's, and the
        /// tests expect navigation to exactly this Uri.
        /// </summary>
        public static readonly Uri SETTINGS_PAGE_URI = new Uri("/FTDComponent;component/Views/SettingsPage.xaml", UriKind.Relative);

        private static readonly SettingsModel instance = new SettingsModel();

        private string operatorName;
        private ulong lteAvailableBandsMask;
        private ulong lteLockedBandsMask;
        private ulong umtsAvailableBandsMask;
        private ulong umtsLockedBandsMask;

        public ulong wmrilFtdCaps;
        public string nviCurrentDeviceVersion;

        public event PropertyChangedEventHandler PropertyChanged;

        // While true, setting a property raises no PropertyChanged.
        public bool SuppressEvents { get; set; }

        public string OperatorName
        {
            get { return operatorName; }
            set { Set(ref operatorName, value); }
        }

        public ulong LTEAvailableBandsMask
        {
            get { return lteAvailableBandsMask; }
            set { Set(ref lteAvailableBandsMask, value); }
        }

        public ulong LTELockedBandsMask
        {
            get { return lteLockedBandsMask; }
            set { Set(ref lteLockedBandsMask, value); }
        }

        public ulong UMTSAvailableBandsMask
        {
            get { return umtsAvailableBandsMask; }
            set { Set(ref umtsAvailableBandsMask, value); }
        }

        public ulong UMTSLockedBandsMask
        {
            get { return umtsLockedBandsMask; }
            set { Set(ref umtsLockedBandsMask, value); }
        }

        public static SettingsModel GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, e.g.
        /// "LTELockedBandsMask" from that setter. The field is stored and the event raised even
        /// when the value is unchanged.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            if (!SuppressEvents)
            {
                // With no handler subscribed, the ?. skips the call.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
