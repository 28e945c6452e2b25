namespace Gem2Go.views
{
    /// <summary>
    /// Opens the full-screen photo view on a tapped photo of a gallery grid.
    /// </summary>
    public class LoadBigPhotoGalerieEventArgs : fotogalerieDetailView.LoadContentFotogalerieEventArgs
    {
        public bool isBigPhoto { get; set; }
    }
}
