// Stand-in for the phone's cellular field-test bridge, which reaches the modem over WMRIL and
// NDISUIO: it answers from the device state set on it, and a state left unset is a failing read.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nokia.FTD
{
    public class Group
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class FtdCellularBridge
    {
        private static readonly FtdCellularBridge instance = new FtdCellularBridge();

        // The device's state.
        public string OperatorName { get; set; }
        public List<Group> DeviceGroups { get; set; }
        public ulong? LteBandsAvailable { get; set; }
        public ulong? LteBandsLocked { get; set; }
        public ulong? UmtsBandsAvailable { get; set; }
        public ulong? UmtsBandsLocked { get; set; }
        public ulong? FtdCaps { get; set; }
        public string NviVersion { get; set; }
        public string RegistryName { get; set; }

        public bool IsOpen { get; private set; }

        public List<Group> Groups { get; private set; }

        public static FtdCellularBridge GetInstance()
        {
            return instance;
        }

        public void Init()
        {
            IsOpen = true;
        }

        public void Deinit()
        {
            IsOpen = false;
        }

        public Task<string> GetOperatorNameAsync()
        {
            return Task.FromResult(OperatorName ?? throw new KeyNotFoundException("operator name"));
        }

        public Task GetGroupsAsync()
        {
            Groups = DeviceGroups;
            return Task.CompletedTask;
        }

        // Value of an unset mask throws, as a failed modem read does.
        public Task<ulong> GetLTEBandsAvailableAsync()
        {
            return Task.FromResult(LteBandsAvailable.Value);
        }

        public Task<ulong> GetLteBandsLockedAsync()
        {
            return Task.FromResult(LteBandsLocked.Value);
        }

        public Task<ulong> GetUMTSBandsAvailableAsync()
        {
            return Task.FromResult(UmtsBandsAvailable.Value);
        }

        public Task<ulong> GetUMTSBandsLockedAsync()
        {
            return Task.FromResult(UmtsBandsLocked.Value);
        }

        public ulong GetWMRilFtdCapsSync()
        {
            return FtdCaps.Value;
        }

        public Task<string> GetNVIVersionInfoAsync()
        {
            return Task.FromResult(NviVersion ?? throw new KeyNotFoundException("NVI version"));
        }

        public bool ReadFTDServiceRegistryName(ref string registryName)
        {
            if (RegistryName == null)
            {
                return false;
            }
            registryName = RegistryName;
            return true;
        }
    }
}
