namespace Gem2Go
{
    /// <summary>
    /// A plain list row: title and image, for lists whose rows are not data items.
    /// </summary>
    public class MasterListItem
    {
        public string Title { get; set; }
        public string Image { get; set; }

        public bool HasImage
        {
            get { return !string.IsNullOrEmpty(Image); }
        }
    }
}
