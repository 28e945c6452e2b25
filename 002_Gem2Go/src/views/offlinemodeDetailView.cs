/*
 * Shows the offline-mode page, titled with the given header, or with a resource text when the
 * header is null or empty. On the main thread it reuses or creates the shared
 * App.offlineDownloader and adds the view that the downloader builds for the connection. When the
 * instance config has a latitude and longitude, it also adds a map pinned there. The map is one
 * unit high and fully transparent, and it is stored so later loads don't add it again.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Gem2Go.views
{
    public class offlinemodeDetailView : MasterDetailView
    {
        private readonly string header;
        busyIndicatorView busyLoader;
        private View map;
        public offlinemodeDetailView(busyIndicatorView busyLoader, string header = null) : base()
        {
            this.busyLoader = busyLoader;
            this.header = header;
        }


        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadStartElements(null, string.IsNullOrEmpty(header) ? AppResourceTexts.lblSettingsOfflineMode : header, null, false, false, false, true);
                // The downloader lives on App, so a later visit reuses the one created earlier.
                if (App.offlineDownloader == null)
                {
                    App.offlineDownloader = new OfflineDownloader();
                }
                addContainer(MasterDetailView.ContainerType.Content, App.offlineDownloader.CreateView(connection));
                if (map == null)
                {
                    new mapViewDataPin();
                    {
                        if (Tools.instanceConfig != null && !double.IsNaN(Tools.instanceConfig.Latitude) && !(double.IsNaN(Tools.instanceConfig.Longitude)))
                        {
                            // The pin title prefers the community name, then the mobile name, then
                            // a fixed literal.
                            map = ViewContainer.GetMap(new mapViewDataPin()
                            {
                                Latitude = Tools.instanceConfig.Latitude,
                                Longitude = Tools.instanceConfig.Longitude,
                                PinTitle = !string.IsNullOrEmpty(Tools.instanceConfig.GemeindeName) ? Tools.instanceConfig.GemeindeName : (!string.IsNullOrEmpty(Tools.instanceConfig.MobileName) ? Tools.instanceConfig.MobileName : "Zentrum")
                            }, connection, this);
                            map.HeightRequest = 1;
                            map.Opacity = 0d;
                            addContainer(MasterDetailView.ContainerType.Content, map);
                        }
                    }
                }
            });
        }
    }
}
