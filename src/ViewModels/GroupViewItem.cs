namespace Nokia.FTD.ViewModels
{
    /* One group in the main page's list. */
    public class GroupViewItem
    {
        public GroupViewItem(Group group)
        {
            Id = group.Id;
            Name = group.Name;
        }

        // Passed on in the item list page's address.
        public int Id { get; private set; }

        public string Name { get; private set; }
    }
}
