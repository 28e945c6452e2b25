/*
 * Lists one datenschutzItem per gemeindeFavorite, each with the same txtDatenschutzInfo text, and
 * opens a tapped item in the generic view. loadListData picks its sources in a fixed order: first
 * the kiosk configuration when App.KioskGnr is set, then one fixed configuration for each listed
 * run mode, and otherwise the stored favourites. The items are then added to Items on the main
 * thread.
 */
using gem2go.data;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class datenschutzListView : MasterListView
    {
        public datenschutzListView() : base() { }

        protected override MasterListView.eListImageTyp ListPicturesTyp()
        {
            return MasterListView.eListImageTyp.None;
        }

        protected override bool ListHasSubtitle()
        {
            return true;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.kacheltexteditor;
        }

        /// <summary>
        /// Only datenschutzItem taps switch content, and the tapped item goes along as
        /// SourceItemData for the kacheltexteditor target. Taps on any other item type do nothing.
        /// </summary>
        protected override void DoSwitchContent(object sender, System.EventArgs e)
        {
            if (((ItemTappedEventArgs)e).Item is datenschutzItem)
                OnSwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.kacheltexteditor, SourceItemData = (datenschutzItem)((ItemTappedEventArgs)e).Item });
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            List<gemeindeFavorite> favoriteList = new List<gemeindeFavorite>();

            // A kiosk number takes precedence over the run mode. If its configuration is not
            // found, the list stays empty instead of falling back to the favourites.
            if (App.KioskGnr > 0)
            {
                gemeindeKonfig kiosk = SqlDatabase.gemeindeKonfigGet(App.KioskGnr);
                if (kiosk != null)
                {
                    favoriteList.Add(new gemeindeFavorite { Gnr = kiosk.Gnr, Name = kiosk.MobileName, HasApp = kiosk.HasApp });
                }
            }
            else if (App.ApplicationRunAs == App.AppRunAs.TalroNo)
            {
                // Each run-mode branch loads one fixed configuration, and a missing configuration
                // leaves the list empty.
                gemeindeKonfig gmdKnf = SqlDatabase.gemeindeKonfigGet(2182);
                if (gmdKnf != null)
                {
                    favoriteList.Add(new gemeindeFavorite { Gnr = gmdKnf.Gnr, Name = gmdKnf.MobileName, HasApp = gmdKnf.HasApp });
                }
            }
            else if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
            {
                gemeindeKonfig gmdKnf = SqlDatabase.gemeindeKonfigGet(3091);
                if (gmdKnf != null)
                {
                    favoriteList.Add(new gemeindeFavorite { Gnr = gmdKnf.Gnr, Name = gmdKnf.MobileName, HasApp = true, Width = LayoutSettings.appContainerWidthCurrent });
                }
            }
            else if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
            {
                gemeindeKonfig gmdKnf = SqlDatabase.gemeindeKonfigGet(3108);
                if (gmdKnf != null)
                {
                    favoriteList.Add(new gemeindeFavorite { Gnr = gmdKnf.Gnr, Name = gmdKnf.MobileName, HasApp = true, Width = LayoutSettings.appContainerWidthCurrent });
                }
            }
            else if (App.ApplicationRunAs == App.AppRunAs.CompanyGreen)
            {
                gemeindeKonfig gmdKnf = SqlDatabase.gemeindeKonfigGet(20112);
                if (gmdKnf != null)
                {
                    favoriteList.Add(new gemeindeFavorite { Gnr = gmdKnf.Gnr, Name = gmdKnf.MobileName });
                }
            }
            else if (FavoritenView.gemeinden != null && FavoritenView.gemeinden.Any())
            {
                // Only entries present in both FavoritenView.gemeinden and the stored favourites
                // survive the join, sorted with the newest LastUsed first. The flags are exclusive
                // in order: with HasApp and HasAmtswege both true, HasAmtswege becomes false, and
                // HasMapfinder is false as well.
                favoriteList = FavoritenView.gemeinden
                    .Join(SqlDatabase.gemeindeFavoriteGetList(), gmd => gmd.Gnr, fav => fav.Gnr, (gmd, fav) => new gemeindeFavorite { Gnr = gmd.Gnr, Name = gmd.Name, LastUsed = fav.LastUsed, HasApp = gmd.HasApp, HasAmtswege = (gmd.HasAmtswege && !gmd.HasApp), HasMapfinder = (gmd.HasMapfinder && !gmd.HasAmtswege && !gmd.HasApp), Width = LayoutSettings.appContainerWidthCurrent })
                    .OrderByDescending(x => x.LastUsed).ToList();
            }

            // No items are added when no branch produced an entry.
            if (favoriteList != null && favoriteList.Any())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (gemeindeFavorite gm in favoriteList)
                    {
                        // Only the name, Gnr and HasApp are carried over. onrgnr is the Gnr as
                        // text, so a Gnr of 42 becomes "42".
                        datenschutzItem item = new datenschutzItem
                        {
                            Bezeichnung = gm.Name.Trim(),
                            Text = AppResourceTexts.txtDatenschutzInfo,
                            Gnr = gm.Gnr,
                            onrgnr = gm.Gnr.ToString(),
                            HasApp = gm.HasApp
                        };

                        Items.Add(item);
                    }
                });
            }
        }
    }
}
