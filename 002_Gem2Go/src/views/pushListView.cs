/*
 * Builds a settings screen where the user switches push subscriptions on and off, grouped into
 * collapsible sections for general news, interests, dated detail items, a street address, clubs
 * and bonus partners. loadDetailData first makes blocking server calls and database reads,
 * reconciles locally stored push tags with the interests the server holds for the user, and
 * refreshes stored tag names after a language change. It then queues two main-thread blocks that
 * build the sections through GetExpander, with one switch row per tag from addNotificationRow.
 * Each switch raises an add or delete action through OnSwitchContent, fires PushesChanged and,
 * when logged in, posts the interest to the server in the background. The fields conn,
 * curFunktion, SavedItem, StrassenList, comboHnrFilter and gridStrassenInteressenItems are set
 * during loading and read later by event handlers, so those handlers depend on loadDetailData
 * having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Sharpnado.Shadows;
using Syncfusion.XForms.ComboBox;

namespace Gem2Go.views
{
    /// <summary>
    /// Screen class derived from MasterDetailView; loadDetailData overrides the base loading hook,
    /// and all visible content is appended through the inherited addContainer and LoadStartElements
    /// helpers.
    /// </summary>
    public class pushListView : MasterDetailView
    {
        /// <summary>
        /// Signature of the change notification: the function the screen was loaded for, whether a
        /// subscription was added, and a count that stays int.MinValue when the caller does not
        /// supply one.
        /// </summary>
        public delegate void PushListChanged(Gem2GoHttpConnection.Gem2GoFunktion funktion, bool add, int totalCount);
        /// <summary>
        /// Created only when a stored street with house numbers is found; otherwise it stays null,
        /// and the street helpers below must not run because they read its SelectedItem.
        /// </summary>
        private FilterCombo comboHnrFilter;
        private busyIndicatorView busyView;
        /// <summary>
        /// Street passed to the constructor; when set it replaces the stored street and disables
        /// the first-selection guard, so the first house-number change already rewrites the street
        /// tags.
        /// </summary>
        private pushStrassenSaveItem selectedStrassenItem = null;
        /// <summary>
        /// Current street and house-number choice; every combo selection change writes its HnrOnr
        /// and HnrBezeichnung back and stores it with gemeindeStrassenItemSet.
        /// </summary>
        private pushStrassenSaveItem SavedItem;
        /// <summary>
        /// Result of the street search; after matching, the first entry's strassen list is cut down
        /// to the matched street, and updateStrassenNr reads StrassenList[0].interessen to build
        /// the street rows.
        /// </summary>
        private List<jsonPushStrassen> StrassenList;
        /// <summary>
        /// Set at the start of loadDetailData and read later by switch handlers and street helpers
        /// for SessionId, Gnr and setInteresse.
        /// </summary>
        private Gem2GoHttpConnection conn;

        /// <summary>
        /// Holds the street interest rows; updateStrassenNr clears and refills it on each rebuild.
        /// </summary>
        private Grid gridStrassenInteressenItems;
        /// <summary>
        /// Function the screen was loaded for, passed along with every PushesChanged notification.
        /// </summary>
        private Gem2GoHttpConnection.Gem2GoFunktion curFunktion;
        /// <summary>
        /// Public delegate field that other code assigns to learn about subscription changes;
        /// OnPushesChanged invokes it.
        /// </summary>
        public PushListChanged PushesChanged;
        /// <summary>
        /// Last child of a section that was opened on request; once its height is known, the view
        /// is scrolled so it sits in the centre.
        /// </summary>
        private View scrollToView;

        /// <summary>
        /// Invokes PushesChanged only when something is attached; totalCount defaults to
        /// int.MinValue to mean that no count was given.
        /// </summary>
        protected void OnPushesChanged(Gem2GoHttpConnection.Gem2GoFunktion funktion, bool add, int totalCount = int.MinValue)
        {
            if (PushesChanged != null)
            {
                PushesChanged(funktion, add, totalCount);
            }
        }

        /// <summary>
        /// House numbers of the matched street, converted from the search result; they become the
        /// combo box entries.
        /// </summary>
        private List<pushStrassenHnr> hnrList = new List<pushStrassenHnr>();

        /// <summary>
        /// Only keeps the busy indicator and optional street; nothing is loaded or built until
        /// loadDetailData is called.
        /// </summary>
        public pushListView(busyIndicatorView biv, pushStrassenSaveItem Item = null)
        {
            busyView = biv;
            selectedStrassenItem = Item;
        }

        /// <summary>
        /// Appends one row to a two-column grid: the title (with an optional subtitle) in column 0
        /// and a switch in column 1. The switch starts on only when the tag has a database record
        /// id above zero, so tags created in memory for missing entries show as off. A positive
        /// typoOnr replaces the tag's own TypoOnr when the interest is sent to the server.
        /// </summary>
        private void addNotificationRow(Grid grid, string label, string subTitle, pushTags pushTag, bool isDetail = false, int typoOnr = int.MinValue)
        {
            TextLabel lblNotification = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            lblNotification.VerticalOptions = LayoutOptions.Center;
            lblNotification.Text = label;
            lblNotification.HorizontalTextAlignment = TextAlignment.Start;
            // The row is added before the children, so RowDefinitions.Count - 1 is the index of
            // this new row in every Add call below.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // With a subtitle, title and subtitle are stacked in one cell; without one, the title
            // label goes straight into the grid.
            if (!string.IsNullOrEmpty(subTitle))
            {
                StackLayout stack = new StackLayout { Spacing = 3 };
                stack.VerticalOptions = LayoutOptions.Start;
                stack.Children.Add(lblNotification);
                // The variable is reused for the subtitle label; the title label already sits in
                // the stack.
                lblNotification = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lblNotification.Text = subTitle;
                lblNotification.HorizontalTextAlignment = TextAlignment.Start;
                // Detail rows carry a date as subtitle, and a reminder time is appended on its own
                // line when GetRemindTime returns one; other subtitles are italic and smaller.
                if (isDetail)
                {
                    string remindTime = GetRemindTime(pushTag);
                    if (!string.IsNullOrEmpty(remindTime))
                    {
                        lblNotification.Text += "\r\n" + remindTime;
                    }
                }
                else
                {
                    lblNotification.CustomFont = TextLabel.FontStyle.OpenSansItalic;
                    // The subtitle size is divided by 1.2, so a base size of 18 becomes 15.
                    lblNotification.CustomFontSize /= 1.2;
                }
                stack.Children.Add(lblNotification);
                grid.Children.Add(stack, 0, grid.RowDefinitions.Count - 1);
            }
            else
            {
                grid.Children.Add(lblNotification, 0, grid.RowDefinitions.Count - 1);
            }

            // The switch gets an accessible text made of a prefix and the row title, so screen
            // readers can tell the switches apart.
            PushSwitch swPush = new PushSwitch(AppResourceTexts.sprpush + " " + label);
            swPush.VerticalOptions = LayoutOptions.Center;
            swPush.HorizontalOptions = LayoutOptions.Center;
            swPush.Tag = pushTag;
            // A stored tag has DataRecordId above zero; a freshly built tag does not, which keeps
            // its switch off.
            swPush.IsSwitchOn = pushTag.DataRecordId > 0 ? itemBase.SwitchStatus.Active : itemBase.SwitchStatus.Inactive;
            // On toggle, the tag is first handed to OnSwitchContent as an add or delete action,
            // then PushesChanged is raised, and only then is the server updated. The server call
            // happens only with a non-empty SessionId and some interest id; a positive typoOnr
            // takes precedence, so a standard row with typoOnr 12 and a tag without TypoOnr sends
            // "12".
            swPush.OnSwitchStatusChanged += (s, e) =>
            {
                OnSwitchContent(s, new ActionLoadEventArgs { ActionValue = ((PushSwitch)s).Tag, TypeOfAction = e.NewState ? ActionType.PushTagAdd : ActionType.PushTagDel });
                OnPushesChanged(curFunktion, e.NewState);
                // Runs in the background without being awaited, so the UI does not wait for the
                // server; any exception from setInteresse is caught inside the task and dropped.
                Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(conn.SessionId))
                        {
                            if (!string.IsNullOrEmpty(pushTag.TypoOnr) || typoOnr > 0)
                            {
                                await conn.setInteresse(typoOnr > 0 ? typoOnr.ToString() : pushTag.TypoOnr, e.NewState);
                            }
                        }
                    }
                    catch (Exception) { }
                });
            };
            grid.Children.Add(swPush, 1, grid.RowDefinitions.Count - 1);
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Loads everything in three stages: blocking server and database work, reconciliation of
        /// stored tags, then two queued main-thread blocks that build the sections. Most branches
        /// depend on data.Funktion: the full gemeindepushlist function loads every section, while
        /// the integer values 137, 138 and 139 each load only part of them.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            conn = connection;
            curFunktion = data.Funktion;

            // Starts as true in any run mode other than the default one, so the region or
            // municipality header is added only in the default run mode.
            bool allgemeinHeaderAdded = App.ApplicationRunAs != default(App.AppRunAs);

            // Home button update is queued to the main thread because UI elements must be changed
            // there.
            Device.BeginInvokeOnMainThread(() =>
            {
                OnBarButtons(MainPage.BarButtons.ButtonHome, false);
            });

            List<pushInteressenItem> interessenPush = new List<pushInteressenItem>();
            List<pushInteressenItem> interessenPushVereine = new List<pushInteressenItem>();
            List<pushItem> pushBonusList = new List<pushItem>();

            List<jsonInteressenItem> interessenVereinItems = null;

            // Interest reconciliation runs only for the full list or function value 138, and only
            // when a session exists, since it needs the user's interests from the server.
            if ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist) || ((int)data.Funktion == 138))
            {
                if (!string.IsNullOrEmpty(connection.SessionId))
                {
                    List<jsonInteressenItem> userInteressenItems = connection.getDataList<jsonInteressenItem>("userinteressen", new KeyValuePair<string, string>("useronr", connection.UserOnr.ToString())).Result;
                    if (userInteressenItems != null)
                    {
                        // Reads the stored tags for the configured Gnr; a null result is treated
                        // as an empty list.
                        var pushTagList = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);

                        if (pushTagList == null)
                        {
                            pushTagList = new List<pushTags>();
                        }

                        // removeTags starts with every stored tag that has a TypoOnr, plus the
                        // standard tag (Onr and FunktionTypId below 1, no TypoOnr, no HnrId). Each
                        // tag that matches a current user interest is taken out below, so whatever
                        // is left no longer matches the server and gets deleted.
                        List<pushTags> removeTags = pushTagList.Where(w => !string.IsNullOrEmpty(w.TypoOnr) || (w.Onr < 1 && w.FunktionTypId < 1 && string.IsNullOrEmpty(w.TypoOnr) && string.IsNullOrEmpty(w.HnrId))).ToList();
                        List<pushTags> addTags = new List<pushTags>();

                        // Club interests are fetched here so they can be used to assign Onr to new
                        // tags; the club section below reuses this list instead of fetching it
                        // again.
                        interessenVereinItems = connection.getDataList<jsonInteressenItem>("interessenlistvereine", null).Result;

                        foreach (var interesse in userInteressenItems)
                        {
                            // A standard interest maps to the single standard tag rather than to a
                            // TypoOnr, so it is matched with the same four conditions used to
                            // build removeTags.
                            if (interesse.isStandard)
                            {
                                var standardTag = pushTagList.Where(x => x.Onr < 1 && x.FunktionTypId < 1 && string.IsNullOrEmpty(x.TypoOnr) && string.IsNullOrEmpty(x.HnrId)).FirstOrDefault();
                                if (standardTag == null)
                                {
                                    // FunktionTypId int.MinValue keeps the new tag below 1, so it
                                    // matches the standard-tag conditions on the next load.
                                    standardTag = new pushTags { Gnr = connection.Gnr, Onr = 0, FunktionTypId = int.MinValue };
                                    addTags.Add(standardTag);
                                }
                                else
                                {
                                    removeTags.Remove(standardTag);
                                }
                            }
                            else
                            {
                                // Non-standard interests are matched by comparing the stored
                                // TypoOnr with the interest's onr.
                                var pushTag = pushTagList.Where(x => x.TypoOnr == interesse.onr).FirstOrDefault();

                                if (pushTag == null)
                                {
                                    // If the interest also appears in the club list, the new tag's
                                    // Onr is that club's gsonr, otherwise 0; for example an
                                    // interest with onr "55" listed under gsonr 9 gets Onr 9.
                                    var interessenVereinItem = interessenVereinItems?.FirstOrDefault(f => f.onr == interesse.onr);

                                    pushTag = new pushTags { Gnr = connection.Gnr, TypoOnr = interesse.onr, Onr = interessenVereinItem != null ? interessenVereinItem.gsonr : 0 };
                                    addTags.Add(pushTag);
                                }
                                else
                                {
                                    removeTags.Remove(pushTag);
                                }
                            }
                        }

                        pushTags lastUpdatetdTag = null;
                        bool isAdded = false;
                        // Removals run before additions, so when anything was added
                        // lastUpdatetdTag ends on an added tag and isAdded matches it.
                        foreach (var remove in removeTags)
                        {
                            SqlDatabase.gemeindePushTagDel(remove);
                            lastUpdatetdTag = remove;
                        }

                        foreach (var add in addTags)
                        {
                            // Each added tag is deleted first and then inserted, the same
                            // delete-then-add pattern used below when a tag's Bez is refreshed.
                            SqlDatabase.gemeindePushTagDel(add);
                            SqlDatabase.gemeindePushTagAdd(add);
                            lastUpdatetdTag = add;
                            isAdded = true;
                        }

                        // Only one action is raised for the whole batch, carrying the last changed
                        // tag, instead of one per tag.
                        if (lastUpdatetdTag != null)
                        {
                            OnSwitchContent(null, new ActionLoadEventArgs
                            {
                                ActionValue = lastUpdatetdTag,
                                TypeOfAction = isAdded ? ActionType.PushTagAdd : ActionType.PushTagDel
                            });
                        }
                    }
                }
                // The general interest list is fetched whether or not the user is logged in, and
                // each entry becomes a row model.
                var interessenItems = connection.getDataList<jsonInteressenItem>("interessenlist", null).Result;
                if (interessenItems != null && interessenItems.Any())
                {
                    foreach (var eInt in interessenItems)
                    {
                        pushInteressenItem newInteressenItem = new pushInteressenItem();
                        newInteressenItem.loadFromJson(connection.Gnr, false, eInt);
                        interessenPush.Add(newInteressenItem);
                    }
                }
            }

            // Club interests appear only in the full list; the earlier fetch is reused when
            // reconciliation already ran.
            if (data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist)
            {
                if (interessenVereinItems == null)
                {
                    interessenVereinItems = connection.getDataList<jsonInteressenItem>("interessenlistvereine", null).Result;
                }
                if (interessenVereinItems != null && interessenVereinItems.Any())
                {
                    foreach (var eInt in interessenVereinItems)
                    {
                        pushInteressenItem newInteressenItem = new pushInteressenItem();
                        newInteressenItem.loadFromJson(connection.Gnr, false, eInt);
                        interessenPushVereine.Add(newInteressenItem);
                    }
                }
            }
            // Bonus partners are loaded only for the full list and only when the instance
            // configuration has HasBonusWelt set.
            if (data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist && Tools.instanceConfig.HasBonusWelt)
            {
                var jsonBonusList = connection.getDataList<jsonPushListItem>("bonusweltpushlist", null).Result;
                if (jsonBonusList != null && jsonBonusList.Any())
                {
                    foreach (var eInt in jsonBonusList)
                    {
                        pushItem newBonusItem = new pushItem();
                        newBonusItem.loadFromJson(connection.Gnr, false, eInt);
                        pushBonusList.Add(newBonusItem);
                    }
                }
            }

            List<jsonGemeindePushListItem> allgemeinItems = null;
            // General news entries are requested for the full list or function value 139, using
            // the tile GUID and the connection's Gnr.
            if ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist) || ((int)data.Funktion == 139))
            {
                allgemeinItems = connection.getDataList<jsonGemeindePushListItem>("getgemeindepush", new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("gnrs", connection.Gnr.ToString())).Result;
            }

            // Stored tags are read again after reconciliation, so the rows built below see the
            // adds and removes made above.
            var savedPushTags = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
            List<pushItem> allgemeinePush = new List<pushItem>();
            // For the full list and value 138, the first entry of allgemeinePush is the standard
            // row; if an interest is marked standard, it is moved out of the interest list into
            // this row and its onr goes along as standardTypoOnr.
            if ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist) || ((int)data.Funktion == 138))
            {
                string standardBez = "";
                int standardTypoOnr = int.MinValue;
                if (interessenPush != null)
                {
                    if (interessenPush.Any(a => a.IsStandard))
                    {
                        pushInteressenItem standardItem = interessenPush.FirstOrDefault(f => f.IsStandard);
                        standardTypoOnr = standardItem.onrAsInt;
                        standardBez = standardItem.Bezeichnung;
                        interessenPush.Remove(standardItem);
                    }
                    else
                    {
                        // Without a standard interest, the generic label is formatted with the
                        // word for region or municipality, depending on App.IsShell for this Gnr.
                        standardBez = string.Format(AppResourceTexts.lblPushGenericInfo, App.IsShell(connection.Gnr) ? AppResourceTexts.lblRegion : AppResourceTexts.lblGemeinde);
                    }
                }
                else
                {
                    standardBez = string.Format(AppResourceTexts.lblPushGenericInfo, App.IsShell(connection.Gnr) ? AppResourceTexts.lblRegion : AppResourceTexts.lblGemeinde);
                }
                // standardTypoOnr stays int.MinValue when no standard interest exists, so
                // addNotificationRow then falls back to the tag's own TypoOnr.
                allgemeinePush.Add(new pushItem { bez = standardBez, standardTypoOnr = standardTypoOnr });
            }

            if (allgemeinItems != null && allgemeinItems.Any())
            {
                // Only the first result's kacheldetail entries are turned into rows.
                foreach (var push in allgemeinItems[0].kacheldetail)
                {
                    pushItem allgemein = new pushItem();
                    allgemein.loadFromJson(connection.Gnr, false, push);
                    allgemein.bez = allgemein.bez;
                    // The group name is kept only when another tile with a different GUID has the
                    // same text, so two tiles both titled for example "News" show their group
                    // names as subtitles to tell them apart.
                    if (allgemeinItems[0].kacheldetail.Where(w => w.kachelgid != allgemein.kachelGid && w.icontext == allgemein.bez).Any())
                    {
                        allgemein.gruppenName = push.gruppenName;
                    }
                    allgemeinePush.Add(allgemein);
                }
            }

            // Refreshes names of stored detail tags when the language id differs from the one
            // saved in the STEIDFORDETAILPUSH setting (default 1), so tag names follow the current
            // language.
            if ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist) || ((int)data.Funktion == 139))
            {
                // Detail tags are those with Onr above 0 and no TypoOnr, or with FunktionTypId
                // above 0 that have a TypoOnr or a full street address (HnrId, StrassenName and
                // Hausnummer).
                if (savedPushTags.Where(x => (x.Onr > 0 && string.IsNullOrEmpty(x.TypoOnr)) || (x.FunktionTypId > 0 && (x.TypoOnr != null || (x.HnrId != null && x.StrassenName != null && x.Hausnummer != null)))).Any() &&
                    SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.STEIDFORDETAILPUSH, 1) != connection.SprachId)
                {
                    List<string> typoOnrList = new List<string>();
                    var existingTags = savedPushTags.Where(x => (x.Onr > 0 && string.IsNullOrEmpty(x.TypoOnr)) || (x.FunktionTypId > 0 && (x.TypoOnr != null || (x.HnrId != null && x.StrassenName != null && x.Hausnummer != null)))).ToList();
                    foreach (var eTag in existingTags)
                    {
                        // Tags with a real date (year after 2000) older than yesterday's midnight
                        // are skipped; on the 10th, a tag dated the 8th is skipped while one dated
                        // the 9th is kept.
                        if ((eTag.ObjektAktionsDatum.Year > 2000) && eTag.ObjektAktionsDatum < DateTime.Now.AddDays(-1).Date)
                        {
                            continue;
                        }

                        // The id sent for lookup is the TypoOnr when present, otherwise Onr as
                        // text.
                        if (!string.IsNullOrEmpty(eTag.TypoOnr))
                        {
                            typoOnrList.Add(eTag.TypoOnr);
                        }
                        else
                        {
                            typoOnrList.Add(eTag.Onr.ToString());
                        }
                    }

                    if (typoOnrList.Any())
                    {
                        List<KeyValuePair<string, string>> paramList = new List<KeyValuePair<string, string>>();
                        // All ids travel in one comma-separated parameter, for example
                        // "12,55,301".
                        paramList.Add(new KeyValuePair<string, string>("detailonrs", string.Join(",", typoOnrList)));

                        var typInfoList = connection.getDataList<jsonFaqListItem>("objektbez", paramList.ToArray()).Result;

                        if (typInfoList != null && typInfoList.Any())
                        {
                            foreach (var item in typInfoList)
                            {
                                if (!string.IsNullOrEmpty(item.bez))
                                {
                                    // A returned name is matched to a tag by TypoOnr first, then
                                    // by the numeric Onr.
                                    var pushToUpdate = existingTags.Where(w => w.TypoOnr == item.onr).FirstOrDefault();
                                    if (pushToUpdate == null)
                                    {
                                        pushToUpdate = existingTags.Where(w => w.Onr == item.onrAsInt).FirstOrDefault();
                                    }

                                    if (pushToUpdate != null)
                                    {
                                        // The stored tag is deleted and inserted again with the
                                        // new Bez, so the change reaches the database.
                                        SqlDatabase.gemeindePushTagDel(pushToUpdate);
                                        pushToUpdate.Bez = item.bez;
                                        SqlDatabase.gemeindePushTagAdd(pushToUpdate);
                                    }
                                }
                            }
                        }
                    }
                    // The language id is saved even when no names came back, so the refresh runs
                    // once per language change and not on every load.
                    SqlDatabase.setSetting<int>(connection.Gnr, userSetting.SettingType.STEIDFORDETAILPUSH, connection.SprachId);
                }
            }

            // Guard for the house-number combo: the first selection event only stores the choice
            // and does not rewrite street tags; it is cleared when a street came in through the
            // constructor.
            bool first = true;

            if (Tools.instanceConfig.HasStrassenPush)
            {
                if ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist) || ((int)data.Funktion == 137))
                {
                    // The stored street is read first and then replaced by the constructor's
                    // street when one was given.
                    SavedItem = SqlDatabase.gemeindeStrassenItemGet(connection.Gnr);
                    if (selectedStrassenItem != null)
                    {
                        first = false;
                        SavedItem = selectedStrassenItem;
                    }

                    if (SavedItem != null)
                    {
                        // The street search uses the saved street name and house-number id as
                        // parameters.
                        StrassenList = connection.getDataList<jsonPushStrassen>(Gem2GoHttpConnection.Gem2GoFunktion.muellkalenderstrassen.ToString(), new KeyValuePair<string, string>("search", SavedItem.StrBezeichnung), new KeyValuePair<string, string>("detailonr", SavedItem.HnrOnr)).Result;

                        // Proceeds only when the first result contains the saved street, matched
                        // by onr or by name.
                        if (StrassenList != null && StrassenList.Count > 0 && StrassenList[0].strassen != null && StrassenList[0].strassen.FirstOrDefault(x => x.onr == SavedItem.onr || x.bez == SavedItem.StrBezeichnung) != null)
                        {
                            // An onr match is preferred; the name is the fallback.
                            var newSelectedItem = StrassenList[0].strassen.FirstOrDefault(x => x.onr == SavedItem.onr);
                            if (newSelectedItem == null)
                            {
                                newSelectedItem = StrassenList[0].strassen.FirstOrDefault(x => x.bez == SavedItem.StrBezeichnung);
                            }

                            if (newSelectedItem != null)
                            {
                                // The first result is cut down to the matched street, so later
                                // reads of fraktion and onrAsInt refer to that street.
                                StrassenList[0].strassen.Clear();
                                StrassenList[0].strassen.Add(newSelectedItem);
                            }
                            // The matched street's house numbers are converted and collected as
                            // combo entries.
                            foreach (var hnrItem in newSelectedItem.hnrs)
                            {
                                pushStrassenHnr strHo = new pushStrassenHnr();
                                strHo.loadFromJson(connection.Gnr, false, hnrItem);
                                hnrList.Add(strHo);
                            }
                        }
                    }
                }
            }

            // First main-thread block: sets the screen title and builds the street section; the
            // subscription sections follow in the second block.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The header text depends on the function: 137 and 138 each have their own title,
                // and everything else uses the general manage-notifications title.
                if ((int)data.Funktion == 137)
                {
                    LoadStartElements(null, AppResourceTexts.nachrichtendienstStrasse);
                }
                else if ((int)data.Funktion == 138)
                {
                    LoadStartElements(null, AppResourceTexts.nachrichtendienstInteressen);
                }
                else
                {
                    LoadStartElements(null, AppResourceTexts.lblPushVerwaltenHeader);
                }

                if ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist))
                {
                    Grid pushLast = new Grid();
                    pushLast.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ActionRow);
                    pushLast.RowSpacing = 0;
                    pushLast.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    pushLast.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    pushLast.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));

                    AbsoluteLayout aLayout = new AbsoluteLayout();
                    CircledImage imgAction = new CircledImage();
                    imgAction.BorderColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
                    imgAction.AltText = AppResourceTexts.spriconfor + " " + AppResourceTexts.lblLastpush;
                    LayoutSettings.setLayoutImage(imgAction, LayoutSettings.LayoutImage.ActionGridButton);
                    AbsoluteLayout.SetLayoutBounds(imgAction, new Rectangle(0.5, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(imgAction, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
                    aLayout.Children.Add(imgAction);

                    FontAwesomeIconTextLabel lblImgIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionGridIcon);
                    lblImgIcon.Text = FontAwesome.FAEnvelope;
                    AbsoluteLayout.SetLayoutBounds(lblImgIcon, new Rectangle(0.5, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(lblImgIcon, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
                    aLayout.Children.Add(lblImgIcon);

                    StackLayout imgStack = new StackLayout();
                    imgStack.VerticalOptions = LayoutOptions.Center;
                    imgStack.HorizontalOptions = LayoutOptions.Start;
                    imgStack.Children.Add(aLayout);

                    TextLabel lblPushLast = new TextLabel { Text = AppResourceTexts.lblLastpush };
                    AbsoluteLayout.SetLayoutBounds(lblPushLast, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                    AbsoluteLayout.SetLayoutFlags(lblPushLast, Xamarin.Forms.AbsoluteLayoutFlags.YProportional);

                    pushLast.Children.Add(new AbsoluteLayout { Children = { aLayout }, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand }, 0, 0);
                    pushLast.Children.Add(new AbsoluteLayout { Children = { lblPushLast } }, 1, 0);

                    TapGestureRecognizer tgr = new TapGestureRecognizer();
                    tgr.Tapped += (s, e) =>
                    {
                        OnSwitchContent(s, (EventArgs)tgr.CommandParameter);
                    };
                    tgr.CommandParameter = new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.gemeindepush,
                        SourceItemData = allgemeinePush[0]
                    };
                    pushLast.GestureRecognizers.Add(tgr);
                }

                // The street section needs street push enabled in the configuration and a
                // connection Gnr different from App.IndependentGnr.
                if ((Tools.instanceConfig.HasStrassenPush) && (App.IndependentGnr != connection.Gnr))
                {
                    if ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist) || ((int)data.Funktion == 137))
                    {
                        // Four auto rows: header, change-street button, street and house-number
                        // entry, and the grid of street interest rows.
                        Grid gridStrassenExpander = new Grid();
                        gridStrassenExpander.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        gridStrassenExpander.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        gridStrassenExpander.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        gridStrassenExpander.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                        TextLabel lblStrassenHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        lblStrassenHeader.Text = AppResourceTexts.lblStrassenPushHeader;
                        lblStrassenHeader.HorizontalTextAlignment = TextAlignment.Start;
                        lblStrassenHeader.Margin = new Thickness(0, 5, 0, 0);
                        gridStrassenExpander.Children.Add(lblStrassenHeader, 0, 0);

                        Button btnChangeStrasse = LayoutSettings.getLayoutButton();
                        btnChangeStrasse.Text = AppResourceTexts.lblStrasseWaehlen;
                        btnChangeStrasse.VerticalOptions = LayoutOptions.Center;
                        // The button opens the street detail view for function 137 and the
                        // house-number variant otherwise.
                        btnChangeStrasse.Clicked += (s, e) => { OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = (int)data.Funktion == 137 ? Gem2GoHttpConnection.Gem2GoFunktion.muellkalenderstrassendetail : Gem2GoHttpConnection.Gem2GoFunktion.muellkalenderstrassendetailhausnummer }); };
                        gridStrassenExpander.Children.Add(btnChangeStrasse, 0, 1);

                        // Combo entries show the house-number Bezeichnung and carry its onr as
                        // value.
                        var comboStrassenSource = hnrList.Select(sl => new ListBoxHelper.ListBoxEntry { Text = sl.Bezeichnung, Value = sl.onr }).ToList();

                        StackLayout stackComboEntry = null;
                        bool isExpanded = false;
                        // The entry row is built only for a stored street, exactly one search
                        // result and at least one house number; otherwise comboHnrFilter stays
                        // null.
                        if (SavedItem != null && StrassenList != null && StrassenList.Count == 1 && comboStrassenSource.Count > 0)
                        {
                            string entryHeader = "";
                            // The label shows the street name, followed by the fraktion in
                            // brackets when any street in the result has one.
                            if (StrassenList.FirstOrDefault().strassen != null)
                            {
                                if (StrassenList.FirstOrDefault().strassen.FirstOrDefault(f=>!string.IsNullOrEmpty(f.fraktion)) != null)
                                {
                                    entryHeader = SavedItem != null ? SavedItem.StrBezeichnung + " (" + StrassenList.FirstOrDefault().strassen.FirstOrDefault(f => !string.IsNullOrEmpty(f.fraktion)).fraktion + ")" : "";
                                }
                                else
                                {
                                    entryHeader = SavedItem != null ? SavedItem.StrBezeichnung : "";
                                }
                            }
                            else
                            {
                                entryHeader = SavedItem != null ? SavedItem.StrBezeichnung : "";
                            }

                            // The section opens by itself when the requested DetailOnr equals the
                            // matched street's onr.
                            if (data != null && (data.DetailOnr > 0) && StrassenList.FirstOrDefault().strassen != null && StrassenList.FirstOrDefault().strassen.FirstOrDefault().onrAsInt == data.DetailOnr)
                            {
                                isExpanded = true;
                            }
                            stackComboEntry = new StackLayout();
                            stackComboEntry.VerticalOptions = LayoutOptions.FillAndExpand;
                            stackComboEntry.HorizontalOptions = LayoutOptions.FillAndExpand;

                            comboHnrFilter = new FilterCombo("", true, false, null, null, true);
                            comboHnrFilter.ComboBoxSource = comboStrassenSource;
                            // Preselects the saved house number by value or by text; when neither
                            // matches, FirstOrDefault gives null and IndexOf returns -1.
                            comboHnrFilter.SelectedIndex = comboStrassenSource.IndexOf(comboStrassenSource.FirstOrDefault(x => x.Value.ToString() == SavedItem.HnrOnr || x.Text == SavedItem.HnrBezeichnung));

                            Grid gridEntry = new Grid();
                            gridEntry.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                            gridEntry.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                            gridEntry.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                            TextLabel lblHnrBezeichnung = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFilterActionLarger);
                            lblHnrBezeichnung.VerticalOptions = LayoutOptions.Center;

                            lblHnrBezeichnung.Text = entryHeader;

                            comboHnrFilter.HorizontalOptions = LayoutOptions.FillAndExpand;
                            stackComboEntry.Children.Add(comboHnrFilter);
                            gridEntry.Children.Add(lblHnrBezeichnung, 0, 0);
                            gridEntry.Children.Add(stackComboEntry, 1, 0);

                            gridEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
                            gridEntry.VerticalOptions = LayoutOptions.FillAndExpand;

                            gridStrassenExpander.Children.Add(gridEntry, 0, 2);

                            gridStrassenInteressenItems = new Grid();
                            gridStrassenInteressenItems.HorizontalOptions = LayoutOptions.FillAndExpand;
                            gridStrassenInteressenItems.VerticalOptions = LayoutOptions.FillAndExpand;
                            gridStrassenInteressenItems.ColumnDefinitions.Add(new ColumnDefinition());
                            gridStrassenInteressenItems.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                            gridStrassenExpander.Children.Add(gridStrassenInteressenItems, 0, 3);

                            // After the first event, a change deletes all street tags and rebuilds
                            // the rows with a non-null sender, which also adds tags for the new
                            // house number. Every event then stores the new choice, and the guard
                            // is cleared last.
                            comboHnrFilter.SelectionChanged += (s, e) =>
                            {
                                if (!first)
                                {
                                    deleteAllStreetPushTags(s, e);
                                    updateStrassenNr(s, e);
                                }
                                SavedItem.HnrOnr = comboHnrFilter.SelectedItem.Value.ToString();
                                SavedItem.HnrBezeichnung = comboHnrFilter.SelectedItem.Text;
                                SqlDatabase.gemeindeStrassenItemSet(SavedItem);
                                first = false;
                            };

                            // With no selection, the first entry (index 0) is chosen.
                            comboHnrFilter.SelectedIndex = comboHnrFilter.SelectedItem != null ? comboHnrFilter.ComboBoxSource.IndexOf(comboHnrFilter.SelectedItem) : comboHnrFilter.ComboBoxSource.IndexOf(comboStrassenSource[0]);
                            // Initial build of the street rows; the null sender means no tags are
                            // added.
                            updateStrassenNr(null, null);
                        }

                        // The region or municipality header is added once, before the first
                        // section that needs it.
                        if (!allgemeinHeaderAdded)
                        {
                            AddHeader(App.IsShell(connection.Gnr) ? AppResourceTexts.lblRegion : AppResourceTexts.lblGemeinde);
                            allgemeinHeaderAdded = true;
                        }

                        Expander expStrassenPush = GetExpander(AppResourceTexts.lblPushStrasseHeader, FontAwesome.FARoad, gridStrassenExpander, isExpanded);
                        Grid gridStrassenFrame = new Grid();
                        gridStrassenFrame.Children.Add(expStrassenPush);
                        addContainer(ContainerType.FormInput, gridStrassenFrame);
                        // Sets the index to -1 and back to the same value after the section is on
                        // the page, so the selection is applied again to the added control.
                        if (comboHnrFilter != null)
                        {
                            var selectedItem = comboHnrFilter.SelectedIndex;
                            comboHnrFilter.SelectedIndex = -1;
                            comboHnrFilter.SelectedIndex = selectedItem;
                        }
                    }                   
                }
            });

            // Second main-thread block: builds the general, interest, detail, club and bonus
            // sections, then the push test bar and the scroll to a requested section.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Sections are built only when some list has entries or, for the full list and
                // value 139, when stored detail tags exist.
                if (allgemeinePush.Any() || interessenPush.Any() || interessenPushVereine.Any() || pushBonusList.Any() ||
                    ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist || (int)data.Funktion == 139) &&
                     savedPushTags.Where(x => ((x.Onr > 0 || (x.FunktionTypId > 0 && (x.TypoOnr != null || (x.HnrId != null && x.StrassenName != null && x.Hausnummer != null))))) ||
                       (x.Onr > 0 && String.IsNullOrEmpty(x.TypoOnr) && !(new List<int> { 7100, 7101, 7222 }.Any(a => a == x.FunktionTypId)) ||
                       (x.FunktionTypId > 0 && (x.TypoOnr != null || (x.HnrId != null && x.StrassenName != null && x.Hausnummer != null))))).Any()))
                {
                    Grid grdPushMenu = new Grid();
                    grdPushMenu.HorizontalOptions = LayoutOptions.FillAndExpand;
                    grdPushMenu.VerticalOptions = LayoutOptions.FillAndExpand;
                    grdPushMenu.ColumnDefinitions.Add(new ColumnDefinition());
                    grdPushMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                    Grid gridAllgemein = grdPushMenu;
                    foreach (var p in allgemeinePush)
                    {
                        // A general row uses the stored tag with Onr 0, no TypoOnr, the same tile
                        // GUID and no HnrId; otherwise a new tag with the row's funktiontypid is
                        // used, which shows as off.
                        var pushTag = savedPushTags.Where(x => x.Onr == 0 && String.IsNullOrEmpty(x.TypoOnr) && x.KachelGid == p.kachelGid && string.IsNullOrEmpty(x.HnrId)).FirstOrDefault();
                        if (pushTag == null)
                        {
                            pushTag = new pushTags { Gnr = connection.Gnr, KachelGid = p.kachelGid, Onr = 0, FunktionTypId = p.funktiontypid };
                        }
                        addNotificationRow(gridAllgemein, p.Title, p.gruppenName, pushTag, typoOnr: p.standardTypoOnr);
                    }

                    if (allgemeinePush != null && allgemeinePush.Any())
                    {
                        if (!allgemeinHeaderAdded)
                        {
                            AddHeader(App.IsShell(connection.Gnr) ? AppResourceTexts.lblRegion : AppResourceTexts.lblGemeinde);
                            allgemeinHeaderAdded = true;
                        }
                        Expander expAllgemein = GetExpander(AppResourceTexts.lblReminderAllgemein, FontAwesome.FABell, gridAllgemein);
                        Grid gridAllgemeinFrame = new Grid();
                        gridAllgemeinFrame.Children.Add(expAllgemein);
                        addContainer(ContainerType.FormInput, gridAllgemeinFrame);
                    }         

                    Grid gridGemeinde = new Grid();
                    gridGemeinde.HorizontalOptions = LayoutOptions.FillAndExpand;
                    gridGemeinde.VerticalOptions = LayoutOptions.FillAndExpand;
                    gridGemeinde.ColumnDefinitions.Add(new ColumnDefinition());
                    gridGemeinde.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    foreach (var inta in interessenPush)
                    {
                        // Interest rows look up tags by TypoOnr, using null for a standard
                        // interest and the interest's onr otherwise.
                        var pushTag = savedPushTags.Where(x => x.Onr == 0 && x.TypoOnr == (inta.IsStandard ? null : inta.onr) && string.IsNullOrEmpty(x.HnrId)).FirstOrDefault();
                        if (pushTag == null)
                        {
                            pushTag = new pushTags { Gnr = connection.Gnr, TypoOnr = inta.IsStandard ? null : inta.onr, Onr = 0 };
                        }

                        addNotificationRow(gridGemeinde, inta.Title, null, pushTag);
                    }

                    if (interessenPush != null && interessenPush.Any())
                    {
                        if (!allgemeinHeaderAdded)
                        {
                            AddHeader(App.IsShell(connection.Gnr) ? AppResourceTexts.lblRegion : AppResourceTexts.lblGemeinde);
                            allgemeinHeaderAdded = true;
                        }
                        Expander expGemeinde = GetExpander(AppResourceTexts.nachrichtendienstInteressen, FontAwesome.FALightbulbExclamation, gridGemeinde);
                        Grid gridGemeindeFrame = new Grid();
                        gridGemeindeFrame.Children.Add(expGemeinde);
                        addContainer(ContainerType.FormInput, gridGemeindeFrame);
                    }

                    if ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist) || ((int)data.Funktion == 139))
                    {
                        // The detail section uses the detail-tag conditions but leaves out tags
                        // whose FunktionTypId is 7100, 7101 or 7222, the ids the bonus section
                        // builds its own tags with.
                        if (savedPushTags.Where(x => (x.Onr > 0 && string.IsNullOrEmpty(x.TypoOnr) && !(new List<int> { 7100, 7101, 7222 }.Any(a => a == x.FunktionTypId))) ||
                           (x.FunktionTypId > 0 && (x.TypoOnr != null || (x.HnrId != null && x.StrassenName != null && x.Hausnummer != null)))).Any())
                        {
                            Grid gridGemeindeDetails = new Grid();
                            gridGemeindeDetails.HorizontalOptions = LayoutOptions.FillAndExpand;
                            gridGemeindeDetails.VerticalOptions = LayoutOptions.FillAndExpand;
                            gridGemeindeDetails.ColumnDefinitions.Add(new ColumnDefinition());
                            gridGemeindeDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                            foreach (var pd in savedPushTags.Where(x => (x.Onr > 0 && string.IsNullOrEmpty(x.TypoOnr) && !(new List<int> { 7100, 7101, 7222 }.Any(a => a == x.FunktionTypId))) ||
                           (x.FunktionTypId > 0 && (x.TypoOnr != null || (x.HnrId != null && x.StrassenName != null && x.Hausnummer != null)))))
                            {
                                string dateString = null;
                                // Tags with FunktionTypId 7167 get no date subtitle.
                                if (pd.FunktionTypId != 7167)
                                {
                                    if (pd.ObjektAktionsDatum.Year > 2000)
                                    {
                                        // A dated tag older than yesterday's midnight is deleted
                                        // in the background and gets no row; a newer one shows its
                                        // date converted to local time as dd.MM.yyyy.
                                        if (pd.ObjektAktionsDatum < DateTime.Now.AddDays(-1).Date)
                                        {
                                            Task.Factory.StartNew(async () =>
                                            {
                                                SqlDatabase.gemeindePushTagDel(pd);
                                            });
                                            continue;
                                        }
                                        dateString = (pd.ObjektAktionsDatum).ToLocalTime().ToString("dd.MM.yyyy");
                                    }
                                    else
                                    {
                                        // Dates up to the year 2000 are printed without time-zone
                                        // conversion, and DateTime.MinValue is replaced by the
                                        // all-dates text.
                                        dateString = (pd.ObjektAktionsDatum).ToString("dd.MM.yyyy");
                                    }

                                    if (pd.ObjektAktionsDatum == DateTime.MinValue)
                                    {
                                        dateString = AppResourceTexts.lblAllDate;
                                    }
                                }

                                addNotificationRow(gridGemeindeDetails, pd.Bez, dateString, pd, true);
                            }

                            if (!allgemeinHeaderAdded)
                            {
                                AddHeader(App.IsShell(connection.Gnr) ? AppResourceTexts.lblRegion : AppResourceTexts.lblGemeinde);
                                allgemeinHeaderAdded = true;
                            }
                            Expander expGemeindeDetails = GetExpander(AppResourceTexts.lblReminderDetail, FontAwesome.FAPlus, gridGemeindeDetails);
                            Grid gridGemeindeDetailsFrame = new Grid();
                            gridGemeindeDetailsFrame.Children.Add(expGemeindeDetails);

                            // The section is added only if at least one row survived the expiry
                            // check.
                            if (gridGemeindeDetails.Children.Count > 0)
                            {
                                addContainer(ContainerType.FormInput, gridGemeindeDetailsFrame);
                            }
                        }
                    }

                    if (interessenPushVereine != null && interessenPushVereine.Any())
                    {
                        bool vereineHeaderAdded = false;
                        // Club interests are grouped per club, keyed by GsOnr, onrGnrAsInt and
                        // club name, and each group becomes its own section.
                        var interessenPushVereineGrouped = interessenPushVereine.GroupBy(x => new { x.GsOnr, x.onrGnrAsInt, x.GSBezeichnung });
                        foreach (var groupedVerein in interessenPushVereineGrouped)
                        {
                            var filteredGsInteressen = interessenPushVereine.Where(w => w.GsOnr == groupedVerein.Key.GsOnr && w.onrGnrAsInt == groupedVerein.Key.onrGnrAsInt).OrderBy(o => o.Bezeichnung).ToList();
                            // A club section appears when some stored tag without HnrId has Onr
                            // equal to a GsOnr in the group and TypoOnr equal to an interest onr
                            // in the group, or when the requested DetailOnr is this club.
                            if (savedPushTags.Where(x => string.IsNullOrEmpty(x.HnrId) && filteredGsInteressen.Any(a=>a.GsOnr == x.Onr) && filteredGsInteressen.Any(a => a.onr == x.TypoOnr)).Any() || 
                                (data != null) && (data.DetailOnr > 0) && (data.DetailOnr == groupedVerein.Key.GsOnr))
                            {
                                if (!vereineHeaderAdded)
                                {
                                    AddHeader(AppResourceTexts.lblVereinePushHeader);
                                    vereineHeaderAdded = true;
                                }

                                Grid gridVereine = new Grid();
                                gridVereine.HorizontalOptions = LayoutOptions.FillAndExpand;
                                gridVereine.VerticalOptions = LayoutOptions.FillAndExpand;
                                gridVereine.ColumnDefinitions.Add(new ColumnDefinition());
                                gridVereine.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                                // After the last interest row, a button to the club page is added
                                // across both columns.
                                var lastInteresse = filteredGsInteressen.LastOrDefault();

                                foreach (var p in filteredGsInteressen)
                                {
                                    var pushTag = savedPushTags.Where(x => x.Onr == p.GsOnr && x.TypoOnr == p.onr && string.IsNullOrEmpty(x.HnrId)).FirstOrDefault();

                                    if (pushTag == null)
                                    {
                                        pushTag = new pushTags { Gnr = connection.Gnr, TypoOnr = p.onr, Onr = p.GsOnr };
                                    }

                                    addNotificationRow(gridVereine, p.Title, null, pushTag);

                                    if (p == lastInteresse)
                                    {
                                        gelbeseiteItem gs = new gelbeseiteItem();
                                        gs.onr = p.GsOnr.ToString();
                                        gs.onrgnr = p.onrGnrAsInt.ToString();

                                        Button btnZumVerein = LayoutSettings.getLayoutButton();
                                        btnZumVerein.Text = AppResourceTexts.lblZumVerein;
                                        btnZumVerein.VerticalOptions = LayoutOptions.Center;
                                        btnZumVerein.Clicked += (s, e) => { OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitedetailvereine, SourceItemData = gs }); };
                                        gridVereine.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                                        gridVereine.Children.Add(btnZumVerein, 0, gridVereine.RowDefinitions.Count - 1);
                                        Grid.SetColumnSpan(btnZumVerein, 2);
                                    }
                                }

                                // A club section opens by itself when it was requested by
                                // DetailOnr, and its last child, the club button, becomes the
                                // scroll target.
                                bool isExpanded = data != null && (data.DetailOnr > 0) && (data.DetailOnr == groupedVerein.Key.GsOnr);

                                Expander expVereine = GetExpander(groupedVerein.Key.GSBezeichnung, FontAwesome.FAStar, gridVereine, isExpanded);
                                Grid gridVereineFrame = new Grid();
                                gridVereineFrame.Children.Add(expVereine);
                                addContainer(ContainerType.FormInput, gridVereineFrame);

                                if (isExpanded)
                                {
                                    scrollToView = gridVereine.Children.LastOrDefault();
                                }
                            }
                        }
                    }

                    if (pushBonusList != null && pushBonusList.Any())
                    {
                        bool bonusHeaderAdded = false;
                        foreach (var p in pushBonusList)
                        {
                            // Each bonus partner offers three candidate tags, one each for
                            // coupons, news and events, keyed by Onr, OnrGnr and FunktionTypId.
                            List<pushTags> pushTagsToAdd = new List<pushTags>();
                            pushTagsToAdd.Add(new pushTags { Onr = p.onrAsInt, Gnr = connection.Gnr, FunktionTypId = 7222, OnrGnr = p.onrGnrAsInt, Bez = AppResourceTexts.lblPushCoupons });
                            pushTagsToAdd.Add(new pushTags { Onr = p.onrAsInt, Gnr = connection.Gnr, FunktionTypId = 7101, OnrGnr = p.onrGnrAsInt, Bez = AppResourceTexts.lblPushNews });
                            pushTagsToAdd.Add(new pushTags { Onr = p.onrAsInt, Gnr = connection.Gnr, FunktionTypId = 7100, OnrGnr = p.onrGnrAsInt, Bez = AppResourceTexts.lblPushVeranstaltungen });

                            // The partner section appears when a stored tag matches its Onr and
                            // OnrGnr and has one of the three ids, or when the partner was
                            // requested by DetailOnr.
                            if (savedPushTags.Where(x => pushTagsToAdd.Any(a => a.Onr == x.Onr && a.OnrGnr == x.OnrGnr) &&
                                                    pushTagsToAdd.Any(a => a.FunktionTypId == x.FunktionTypId)).Any() ||
                                (data != null) && (data.DetailOnr > 0) && (data.DetailOnr == p.onrAsInt))
                            {
                                if (!bonusHeaderAdded)
                                {
                                    AddHeader(AppResourceTexts.lblBonusweltPushHeader);
                                    bonusHeaderAdded = true;
                                }
                                Grid gridBonus = new Grid();
                                gridBonus.HorizontalOptions = LayoutOptions.FillAndExpand;
                                gridBonus.VerticalOptions = LayoutOptions.FillAndExpand;
                                gridBonus.ColumnDefinitions.Add(new ColumnDefinition());
                                gridBonus.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                                foreach (var ta in pushTagsToAdd)
                                {
                                    // A stored tag is used when one exists, so its switch shows as
                                    // on; otherwise the candidate tag is used and shows as off.
                                    var pushTagToAdd = savedPushTags.Where(x => x.Onr == ta.Onr && x.OnrGnr == ta.OnrGnr && x.FunktionTypId == ta.FunktionTypId).FirstOrDefault();
                                    if (pushTagToAdd == null)
                                    {
                                        pushTagToAdd = ta;
                                    }
                                    addNotificationRow(gridBonus, pushTagToAdd.Bez, null, pushTagToAdd);
                                }

                                gelbeseiteItem gs = new gelbeseiteItem();
                                gs.onr = p.onr;
                                gs.onrgnr = p.onrgnr;

                                Button btnZumUnternehmen = LayoutSettings.getLayoutButton();
                                btnZumUnternehmen.Text = AppResourceTexts.lblPushZumUnternehmen;
                                btnZumUnternehmen.VerticalOptions = LayoutOptions.Center;
                                btnZumUnternehmen.Clicked += (s, e) => { OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.coupondetail, SourceItemData = gs }); };
                                gridBonus.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                                gridBonus.Children.Add(btnZumUnternehmen, 0, gridBonus.RowDefinitions.Count - 1);
                                Grid.SetColumnSpan(btnZumUnternehmen, 2);

                                // A requested partner section opens by itself, and its last child,
                                // the partner button, becomes the scroll target.
                                bool isExpanded = data != null && (data.DetailOnr > 0) && (data.DetailOnr == p.onrAsInt);

                                Expander expBonus = GetExpander(p.bez, FontAwesome.FAGift, gridBonus, isExpanded);
                                Grid gridBonusFrame = new Grid();
                                gridBonusFrame.Children.Add(expBonus);
                                addContainer(ContainerType.FormInput, gridBonusFrame);

                                if (isExpanded)
                                {
                                    scrollToView = gridBonus.Children.LastOrDefault();
                                }
                            }
                        }
                    }
                }
                // The push test entry in the action bar is added only for the full list.
                if ((data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindepushlist))
                {
                    Grid lblPushTestGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0, RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } }, ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } } };

                    // Side padding scales with reduzeFaktor; a factor of 0.8 gives 16 on each
                    // side.
                    lblPushTestGrid.Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 0, 20 * LayoutSettings.reduzeFaktor, 0);
                    lblPushTestGrid.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
                    TextLabel lblPushTest = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                    lblPushTest.LineBreakMode = LineBreakMode.TailTruncation;
                    lblPushTest.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    if (Tools.IsBonusWorld)
                    {
                        lblPushTest.SetBinding(TextLabel.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
                    }
                    else
                    {
                        lblPushTest.SetBinding(TextLabel.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    }
                    lblPushTest.Text = AppResourceTexts.lblPushTesten;
                    lblPushTestGrid.Children.Add(lblPushTest, 0, 0);

                    FontAwesomeIconTextLabel lblBell = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                    lblBell.Text = FontAwesome.FABell;
                    lblBell.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    // The bell icon is half the height of the top and bottom bar.
                    lblBell.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;
                    if (Tools.IsBonusWorld)
                    {
                        lblBell.SetBinding(TextLabel.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
                    }
                    else
                    {
                        lblBell.SetBinding(TextLabel.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    }

                    // Only the grid is exposed to screen readers, named after the label text, so
                    // the entry is read as one item.
                    AutomationProperties.SetIsInAccessibleTree(lblPushTest, false);
                    AutomationProperties.SetIsInAccessibleTree(lblBell, false);
                    AutomationProperties.SetIsInAccessibleTree(lblPushTestGrid, true);
                    AutomationProperties.SetName(lblPushTestGrid, lblPushTest.Text);

                    lblPushTestGrid.Children.Add(lblBell, 1, 0);
                    var gesture = new TapGestureRecognizer();
                    gesture.Tapped += (s, e) =>
                    {
                        try
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // slActionBar.IsEnabled works as a lock against repeated taps; the
                                // continuation turns it back on once the test task ends, whatever
                                // its result.
                                if (slActionBar.IsEnabled)
                                {
                                    slActionBar.IsEnabled = false;
                                    // Push permission is read on the main thread before the work
                                    // moves to a background task.
                                    bool isPushEnabled = App.IsPushEnabled();
                                    Task.Factory.StartNew(() =>
                                    {
                                        // Without push permission no test is sent; a null result,
                                        // an empty list or a first entry with success false shows
                                        // the error dialog.
                                        var informyou = isPushEnabled ? connection.testPush().Result : null;
                                        if (informyou == null || ((informyou != null && informyou.Count == 0) || ((informyou != null && informyou.Count > 0) && informyou[0].success == false)))
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgPushTestError, App.MessageBoxButtons.Ok);
                                            });
                                        }
                                        else
                                        {
                                            // On Android with KioskGnr 0 and SDK level 23 or
                                            // above, a prompt about battery optimization is shown
                                            // first, and answering yes opens the system setting;
                                            // the success dialog follows on every platform except
                                            // iOS, which gets its own text.
                                            if (Device.RuntimePlatform != Device.iOS)
                                            {
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    if (App.KioskGnr == 0 && Device.RuntimePlatform == Device.Android)
                                                    {
                                                        if (App.SDKVersion() >= 23)
                                                        {
                                                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitelHinweis, String.Format(AppResourceTexts.lblBatteryOptimization, AppResourceTexts.appTitle), App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, (obj, mbr) =>
                                                            {
                                                                if (mbr.ButtonClicked == App.MessageBoxButtons.Yes)
                                                                {
                                                                    App.RedirectToBatteryOptimization();
                                                                }
                                                            });
                                                        }
                                                    }
                                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitelHinweis, AppResourceTexts.dlgPushTestSuccess, App.MessageBoxButtons.Ok);
                                                });
                                            }
                                            else
                                            {
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitelHinweis, AppResourceTexts.dlgPushTestSuccessIos, App.MessageBoxButtons.Ok);
                                                });
                                            }
                                        }
                                    }).ContinueWith(t =>
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            slActionBar.IsEnabled = true;
                                        });
                                    });
                                }
                            });
                        }
                        catch (Exception exc)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgPushTestError, App.MessageBoxButtons.Ok);
                                slActionBar.IsEnabled = true;
                            });
                            Logger.Log(exc.ToString());
                        }
                    };
                    slActionBar.GestureRecognizers.Add(gesture);
                    slActionBar.Children.Add(lblPushTestGrid);
                    // Bottom padding equal to the bar height keeps the last section clear of the
                    // footer bar.
                    stackView.Padding = new Thickness(0, 0, 0, LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar));
                    slFooterAction.TranslationX = 0;
                    slFooterAction.IsVisible = true;
                }

                // Polls every 50 ms until the target has a height above 0, then scrolls it to the
                // centre without animation on the main thread.
                if (scrollToView != null)
                {
                    Task.Factory.StartNew(async () =>
                    {
                        while (scrollToView != null && scrollToView.Height <= 0)
                        {
                            await Task.Delay(50);
                        }
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (scrollToView != null)
                            {
                                scrollView.ScrollToAsync(scrollToView, ScrollToPosition.Center, false);
                            }
                        });
                    });
                }
            });
        }

        /// <summary>
        /// Builds a collapsible section whose header row holds a bold title, a section icon and a
        /// chevron. Header colours mark the state: the action-bar colours (or the bonus colour in
        /// bonus mode) when open, the detail colours when closed. The same colours are set at
        /// creation and again on every tap.
        /// </summary>
        private Expander GetExpander(string Header, string FAIcon, Grid gridExpander, bool isExpanded = false)
        {
            // In the FensaRen run mode, every section starts expanded.
            if (App.ApplicationRunAs == App.AppRunAs.FensaRen)
            {
                isExpanded = true;
            }
            Expander expander = new Expander();

            // Three header columns: the title takes the remaining width, and the icon and chevron
            // take only what they need.
            Grid gridHeader = new Grid { ColumnSpacing = 0, Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 10, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)/2, 10), HorizontalOptions = LayoutOptions.FillAndExpand
                , ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                }
            };

            TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            lblHeader.Text = Header;
            lblHeader.HorizontalTextAlignment = TextAlignment.Start;
            lblHeader.VerticalTextAlignment = TextAlignment.Center;
            gridHeader.Children.Add(lblHeader, 0, 0);
            AutomationProperties.SetIsInAccessibleTree(lblHeader, false);

            FontAwesomeIconTextLabel imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            imgFont.Text = FAIcon;
            imgFont.VerticalTextAlignment = TextAlignment.Center;
            imgFont.CustomFontSize = lblHeader.CustomFontSize;
            // Icon right padding is the right spacing divided by 1.75 for the lightbulb icon and
            // by 2 otherwise; a spacing of 20 gives about 11.4 and 10.
            imgFont.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / (FAIcon == FontAwesome.FALightbulbExclamation ? 1.75 : 2), 0);
            gridHeader.Children.Add(imgFont, 1, 0);
            AutomationProperties.SetIsInAccessibleTree(lblHeader, false);

            FontAwesomeIconTextLabel imgFontExpander = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            imgFontExpander.Text = FontAwesome.FAChevronDown;
            imgFontExpander.VerticalTextAlignment = TextAlignment.Center;
            imgFontExpander.CustomFontSize = lblHeader.CustomFontSize;
            // The content grid gets half of the usual spacing on each side.
            gridExpander.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop) / 2, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot) / 2);
            gridHeader.Children.Add(imgFontExpander, 2, 0);
            AutomationProperties.SetIsInAccessibleTree(lblHeader, false);

            // Screen readers read the header as the title followed by a click-to-open hint.
            AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + AppResourceTexts.sprclicktoopen);
            AutomationProperties.SetIsInAccessibleTree(gridHeader, true);

            if (isExpanded)
            {
                expander.IsExpanded = true;
                imgFontExpander.Text = FontAwesome.FAChevronUp;
                lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));

                if (Tools.IsBonusWorld)
                {
                    gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainColor"));
                }
                else
                {
                    gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                }
            }
            else
            {
                imgFontExpander.Text = FontAwesome.FAChevronDown;
                lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
            }
            expander.Header = gridHeader;
            expander.Content = gridExpander;
            // The tap handler reads expander.IsExpanded to choose chevron and colours, and forces
            // a layout of the content when the section is open.
            expander.Tapped += (s, e) =>
            {
                if (expander.IsExpanded)
                {
                    imgFontExpander.Text = FontAwesome.FAChevronUp;
                    lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    if (Tools.IsBonusWorld)
                    {
                        gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainColor"));
                    }
                    else
                    {
                        gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                    }
                    gridExpander.ForceLayout();
                }
                else
                {
                    imgFontExpander.Text = FontAwesome.FAChevronDown;
                    lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                    imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                    imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                    gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                }
            };
            return expander;
        }

        /// <summary>
        /// Rebuilds the street rows: a general street entry with onr "" comes first, followed by
        /// the matched street's interests. A non-null sender means the house number changed, so add
        /// actions for all entries are raised before the stored tags are read. Each row uses a
        /// stored tag with matching TypoOnr and a non-empty HnrId, or else a new tag bound to the
        /// selected house number.
        /// </summary>
        private void updateStrassenNr(object sender, EventArgs e)
        {
            // Children and row definitions are both cleared, so row indices start again at 0 in
            // addNotificationRow.
            gridStrassenInteressenItems.Children.Clear();
            gridStrassenInteressenItems.RowDefinitions.Clear();

            List<jsonInteressenItem> interessenPushTags = new List<jsonInteressenItem>();
            interessenPushTags.Add(new jsonInteressenItem { bez = AppResourceTexts.lblPushStrasseAllgemein, onr = "" });
            interessenPushTags.AddRange(StrassenList[0].interessen);
            if (sender != null)
            {
                addAllStreetPushTags(interessenPushTags);
            }
            var savedPushTags = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
            foreach (var entry in interessenPushTags)
            {
                pushTags pushStreetTag = savedPushTags.Where(x => x.TypoOnr == entry.onr && !string.IsNullOrEmpty(x.HnrId)).FirstOrDefault();
                if (pushStreetTag == null)
                {
                    pushStreetTag = new pushTags { TypoOnr = entry.onr, Gnr = conn.Gnr, Bez = entry.bez, StrassenName = SavedItem != null ? SavedItem.StrBezeichnung : "", Hausnummer = comboHnrFilter.SelectedItem.Text, HnrId = comboHnrFilter.SelectedItem.Value.ToString() };
                }
                addNotificationRow(gridStrassenInteressenItems, entry.bez, null, pushStreetTag);
            }
        }

        /// <summary>
        /// Raises a delete action for every stored tag with FunktionTypId below 1 and a non-empty
        /// HnrId, which are the street tags, then reports a removal with count 0.
        /// </summary>
        private void deleteAllStreetPushTags(object sender, EventArgs e)
        {
            var pushTags = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
            foreach (var pushTag in pushTags.Where(x => x.FunktionTypId < 1 && !string.IsNullOrEmpty(x.HnrId)))
            {
                OnSwitchContent(this, new ActionLoadEventArgs { ActionValue = pushTag, TypeOfAction = ActionType.PushTagDel });
            }
            OnPushesChanged(curFunktion, false, 0);
        }

        /// <summary>
        /// Raises an add action for each street interest, bound to the current street name and
        /// house number, then reports an addition with count 1.
        /// </summary>
        private void addAllStreetPushTags(List<jsonInteressenItem> interessenPushTags)
        {
            foreach (var interesse in interessenPushTags)
            {
                OnSwitchContent(this, new ActionLoadEventArgs { ActionValue = new pushTags { Bez = interesse.bez, StrassenName = SavedItem != null ? SavedItem.StrBezeichnung : "", Hausnummer = comboHnrFilter.SelectedItem.Text, HnrId = comboHnrFilter.SelectedItem.Value.ToString(), Gnr = conn.Gnr, TypoOnr = interesse.onr }, TypeOfAction = ActionType.PushTagAdd });
            }
            OnPushesChanged(curFunktion, true, 1);
        }

        /// <summary>
        /// Adds a standalone section title in upper case, for example "REGION", as its own
        /// container.
        /// </summary>
        private void AddHeader(string Header)
        {
            TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitleBonus);
            lblHeader.LineBreakMode = LineBreakMode.TailTruncation;
            lblHeader.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
            lblHeader.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center;
            lblHeader.Text = Header.ToUpper();

            Grid gridHeader = new Grid();
            gridHeader.Children.Add(lblHeader);
            addContainer(ContainerType.FormInput, gridHeader);
        }
    }
}
