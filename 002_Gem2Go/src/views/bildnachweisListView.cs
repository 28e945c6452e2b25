/*
 * Builds a photo list grouped by municipality. It first decides which municipality numbers to
 * request: one configured municipality in kiosk or special run modes, otherwise the user's
 * favourites ordered by most recent use. It then fetches the photos for all of them in one request
 * and fills GroupItems on the main thread. Each group takes the favourite's name and holds photos
 * with distinct file names. Tapping a photo opens it full screen.
 */
using gem2go.data;
using RedCorners.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class bildnachweisListView : MasterListView
    {
        public bildnachweisListView() : base(true, false)
        {

        }

        protected override eListImageTyp ListPicturesTyp()
        {
            return eListImageTyp.Foto;
        }

        protected override bool ListHasSubtitle()
        {
            return true;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.bildnachweis;
        }

        protected override void DoSwitchContent(object sender, EventArgs e)
        {
            // The event args are cast to ItemTappedEventArgs, and any tapped item that is not a
            // fotoinfoItem is ignored.
            if (((ItemTappedEventArgs)e).Item is gem2go.data.sql.fotoinfoItem ft)
            {
                // The full screen view receives a new gallery item with only its Foto set to the
                // tapped photo's file name.
                OnSwitchContent(sender, new LoadContentEventArgs
                {
                    Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView,
                    SourceItemData = new gem2go.data.sql.fotogalerieItem
                    {
                        Foto = ft.foto
                    }
                });
            }
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            List<gem2go.data.json.jsonGemeindeFotos> gemeindefotolist;
            List<gem2go.data.sql.gemeindeFavorite> favoriteList = new List<gem2go.data.sql.gemeindeFavorite>();

            // Any positive kiosk number takes precedence over the run mode checks below.
            if (App.KioskGnr > 0)
            {
                var gmfavorite = gem2go.data.SqlDatabase.gemeindeKonfigGet(App.KioskGnr);
                if (gmfavorite != null)
                {
                    favoriteList.Add(new gem2go.data.sql.gemeindeFavorite { Gnr = gmfavorite.Gnr, Name = gmfavorite.MobileName });
                }
            }
            else if (App.ApplicationRunAs == App.AppRunAs.TalroNo)
            {
                // Each special run mode looks up one fixed municipality configuration. If that
                // lookup returns null, favoriteList stays empty and no request is made.
                var gmfavorite = gem2go.data.SqlDatabase.gemeindeKonfigGet(2182);
                if (gmfavorite != null)
                {
                    favoriteList.Add(new gem2go.data.sql.gemeindeFavorite { Gnr = gmfavorite.Gnr, Name = gmfavorite.MobileName });
                }
            }
            else if (App.ApplicationRunAs == App.AppRunAs.IxraLio)
            {
                var gmfavorite = gem2go.data.SqlDatabase.gemeindeKonfigGet(3091);
                if (gmfavorite != null)
                {
                    favoriteList.Add(new gem2go.data.sql.gemeindeFavorite { Gnr = gmfavorite.Gnr, Name = gmfavorite.MobileName });
                }
            }
            else if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
            {
                var gmfavorite = gem2go.data.SqlDatabase.gemeindeKonfigGet(3108);
                if (gmfavorite != null)
                {
                    favoriteList.Add(new gem2go.data.sql.gemeindeFavorite { Gnr = gmfavorite.Gnr, Name = gmfavorite.MobileName });
                }
            }
            else if (App.ApplicationRunAs == App.AppRunAs.CompanyGreen)
            {
                var gmfavorite = gem2go.data.SqlDatabase.gemeindeKonfigGet(20112);
                if (gmfavorite != null)
                {
                    favoriteList.Add(new gem2go.data.sql.gemeindeFavorite { Gnr = gmfavorite.Gnr, Name = gmfavorite.MobileName });
                }
            }
            else
            {
                List<gem2go.data.sql.gemeindeListItem> gemeindelist = FavoritenView.gemeinden;
                if (gemeindelist != null && gemeindelist.Any())
                {
                    // The inner join keeps only municipalities found both in
                    // FavoritenView.gemeinden and in the stored favourites, with the most recently
                    // used first. For example, a list of {1,2,3} and favourites of {2,3,4} give
                    // {2,3}.
                    favoriteList = gemeindelist.Join(gem2go.data.SqlDatabase.gemeindeFavoriteGetList(), gmd => gmd.Gnr, fav => fav.Gnr, (gmd, fav) => new gem2go.data.sql.gemeindeFavorite
                    {
                        Gnr = gmd.Gnr,
                        Name = gmd.Name,
                        LastUsed = fav.LastUsed
                    })
                        .OrderByDescending(x => x.LastUsed).ToList();
                }
            }

            if (favoriteList != null && favoriteList.Any())
            {

                // The numbers are joined with commas, for example "2,3". Result waits for the
                // response before the list is filled.
                gemeindefotolist = connection.getDataList<gem2go.data.json.jsonGemeindeFotos>(data.Funktion.ToString(), new KeyValuePair<string, string>("gnrs", string.Join(",", favoriteList.Select(s => s.Gnr).ToArray()))).Result;
                if (gemeindefotolist != null)
                {
                    // GroupItems is changed only inside this main thread callback.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // If no returned entry has any photos, nothing is added and the list is
                        // not rebound.
                        if (gemeindefotolist.Any(a => a.fotos != null && a.fotos.Any()))
                        {

                            foreach (var preitem in gemeindefotolist)
                            {
                                gem2go.data.sql.gemeindefotoItem sni = new gem2go.data.sql.gemeindefotoItem();
                                sni.loadFromJson(connection.Gnr, true, preitem);
                                if (sni.fotos != null)
                                {

                                    // An entry whose onrGnrAsInt matches no favourite is dropped.
                                    // The group title comes from the favourite's name, not from
                                    // the response.
                                    var searchGemeinde = favoriteList.Where(w => w.Gnr == sni.onrGnrAsInt).FirstOrDefault();
                                    if (searchGemeinde != null)
                                    {
                                        sni.bez = favoriteList.Where(w => w.Gnr == sni.onrGnrAsInt).FirstOrDefault().Name;

                                        var groupItem = new gem2go.data.sql.groupItem(sni.bez);

                                        List<string> fotoNames = new List<string>();

                                        foreach (gem2go.data.sql.fotoinfoItem foto in sni.fotos)
                                        {
                                            // Within one municipality the first photo with a given
                                            // file name wins. For example, a.jpg, b.jpg, a.jpg
                                            // yields two photos.
                                            if (!fotoNames.Any(a => a.Equals(foto.foto)))
                                            {
                                                fotoNames.Add(foto.foto);
                                                groupItem.Add(foto);
                                            }
                                        }

                                        // Groups left without photos are not added.
                                        if (groupItem.Any())
                                        {
                                            GroupItems.Add(groupItem);
                                        }
                                    }

                                }
                            }

                            Task.Factory.StartNew(async () =>
                            {
                                // iOS waits 350 ms before the rebind, and other platforms wait 0
                                // ms. The rebind itself is posted back to the main thread.
                                await Task.Delay(Device.RuntimePlatform == Device.iOS ? 350 : 0);

                                Device.BeginInvokeOnMainThread(() => RebindListSource(true));
                            });

                        }
                    });
                }
            }
        }
    }
}
