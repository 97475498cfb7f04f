using System.Collections.ObjectModel;

namespace Nokia.FTD.ViewModels
{
    /* The field-test groups listed on the main page. */
    public class GroupModel
    {
        public ObservableCollection<GroupViewItem> Groups { get; } = new ObservableCollection<GroupViewItem>();
    }
}
