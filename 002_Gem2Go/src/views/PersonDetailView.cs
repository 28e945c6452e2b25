/*
 * Loads one person record from the server, copies it into a personItem, and builds the detail page
 * on the main thread. The page has action bar entries for phone, mail and contact, a header from
 * LoadStartElements, and optional sections for party, building, room, times, text and contact
 * data. A separator line goes between sections. A "responsible for" list comes last, and tapping
 * one of its rows opens that entry as another person through DoSwitchContent. Nothing is shown
 * unless the server returns exactly one record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views {
    public class personDetailView : MasterDetailView {
        /// <summary>
        /// Starts as an empty personItem and is filled by loadFromJson; getTrackingTitle reads its
        /// Title.
        /// </summary>
        private personItem itemData { get; set; }

        public personDetailView() {
            itemData = new personItem();
        }

        public override bool CanShare() {
            return true;
        }

        /// <summary>
        /// Only item taps switch content; any other EventArgs is ignored. The tapped item is cast
        /// to itemBase and keeps the current KachelPosition.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt) {
            if (e is ItemTappedEventArgs) {
                OnSwitchContent(sender, new LoadContentEventArgs {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = fnkt,
                    KachelPosition = _loaderData.KachelPosition,
                    SourceItemData = (itemBase)(((ItemTappedEventArgs)e).Item)
                });
            }
        }

        public override string getTrackingTitle() {
            // Falls back to the base title while Title is null or empty, for example before
            // loading.
            if (itemData != null && !String.IsNullOrEmpty(itemData.Title)) return itemData.Title;
            return base.getTrackingTitle();
        }


        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data) {
            // .Result blocks until the list arrives. position is sent as "0" for any
            // KachelPosition that is not positive: -1 gives "0", 3 gives "3".
            List<jsonPersonListItem> personlist = connection.getDataList<jsonPersonListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString()),
                new KeyValuePair<string, string>("position", data.KachelPosition > 0 ? data.KachelPosition.ToString() : "0")).Result;

            // Null, empty or multi-record results leave the page empty.
            if (personlist != null && personlist.Count == 1) {
                Device.BeginInvokeOnMainThread(() => {
                    // first is set by each section added, so a separator line goes before every
                    // section except the first. For example, with only ParteiBez and Raum set, the
                    // page shows party, line, room.
                    bool first = false;

                    // Must run before contactData is built, because that object copies fields from
                    // itemData.
                    itemData.loadFromJson(connection.Gnr, false, personlist[0]);

                    ContactData contactData = new ContactData {
                        Telefon1 = itemData.Tel,
                        TitelVorangestellt = itemData.Titel,
                        TitelNachgestellt = itemData.HTitel,
                        Nachname = itemData.Nachname,
                        Vorname = itemData.Vorname,
                        EMail = itemData.Email,
                        Mobile = itemData.Mobil,
                        Strasse = itemData.Strasse,
                        Ort = itemData.Ort,
                        Plz = itemData.Plz
                    };

                    // At most one Telefon action is added, whether Tel or Mobil is set;
                    // contactData carries both numbers either way.
                    if (!String.IsNullOrEmpty(itemData.Tel))
                        addActionBarItem(ActionType.Telefon, contactData);
                    else if (!String.IsNullOrEmpty(itemData.Mobil))
                        addActionBarItem(ActionType.Telefon, contactData);

                    if (!String.IsNullOrEmpty(itemData.Email))
                        addActionBarItem(ActionType.Mail, contactData);

                    // The Contact action needs a surname; mail and phone actions do not.
                    if (!String.IsNullOrEmpty(itemData.Nachname))
                        addActionBarItem(ActionType.Contact, contactData);

                    // hasActionBarItems() is evaluated after the actions above were added, so it
                    // reflects whether any of them were added.
                    LoadStartElements(itemData.Foto, itemData.Title, itemData.Funktion, !hasActionBarItems(), false, true, false, null);

                    addActionsGrid();

                    if (!String.IsNullOrEmpty(itemData.ParteiBez)) {
                        if (first) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        first = true;

                        var lc = new StackLayout {
                            Orientation = StackOrientation.Vertical
                        };
                        lc.Padding = 0;

                        TextLabel lb = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lb.Text = AppResourceTexts.lblPartei;


                        TextLabel l1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        l1.VerticalOptions = LayoutOptions.End;
                        l1.Text = itemData.ParteiBez;

                        addContainer(ContainerType.Content, l1, lb);
                    }

                    if (!String.IsNullOrEmpty(itemData.Amtsgebaeude)) {
                        if (first) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        first = true;

                        TextLabel lb = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        // This header takes its text from the item's AmtsgebaeudeUe field instead
                        // of a resource text.
                        lb.Text = itemData.AmtsgebaeudeUe;

                        // The field holds HTML, which is placed into the web view's body.
                        WebViewRender rd = new WebViewRender(true, false, true);
                        rd.HtmlBodyContent = itemData.Amtsgebaeude;

                        addContainer(ContainerType.FullWidth, rd, lb);
                    }

                    if (!String.IsNullOrEmpty(itemData.Raum)) {
                        if (first) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        first = true;

                        TextLabel l1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        l1.Text = AppResourceTexts.lblRaum;

                        WebViewRender rd = new WebViewRender(true, false, true);
                        rd.HtmlBodyContent = itemData.Raum;

                        addContainer(ContainerType.FullWidth, rd, l1);
                    }

                    if (!String.IsNullOrEmpty(itemData.Zeiten)) {
                        if (first) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        first = true;

                        TextLabel l1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        l1.Text = AppResourceTexts.lblZeiten;

                        WebViewRender rd = new WebViewRender(true, false, true);
                        rd.HtmlBodyContent = itemData.Zeiten;

                        addContainer(ContainerType.FullWidth, rd, l1);
                    }

                    if (!String.IsNullOrEmpty(itemData.Text)) {
                        if (first) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        first = true;

                        TextLabel l1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        l1.Text = AppResourceTexts.lblAllgemein;
                        // Only the general text header is set to align at the start.
                        l1.HorizontalTextAlignment = TextAlignment.Start;

                        WebViewRender rd = new WebViewRender(false, false, true);
                        rd.HtmlBodyContent = itemData.Text;

                        addContainer(ContainerType.FullWidth, rd, l1);
                    }

                    // Telefon2 uses Mobil and falls back to TelPrivat only when Mobil is null; an
                    // empty Mobil string is kept.
                    var contactBlock =
                        addContactBlock(AppResourceTexts.contactContact,
                            new ContactBlockData {
                                Nachname = itemData.Nachname,
                                Vorname = itemData.Vorname,
                                TitelVorangestellt = itemData.Titel,
                                TitelNachgestellt = itemData.HTitel,
                                EMail = itemData.Email,
                                EMailPrivat = itemData.EmailPrivat,
                                Telefon1 = itemData.Tel,
                                Telefon2 = itemData.Mobil ?? itemData.TelPrivat,
                                Strasse = itemData.Strasse,
                                Ort = itemData.Ort,
                                Plz = itemData.Plz
                            }
                        );

                    // addContactBlock can return null, and then neither the block nor its
                    // separator is added.
                    if (contactBlock != null) {
                        if (first) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        first = true;

                        addContainer(ContainerType.Content, contactBlock, true, true, null, null, true);
                    }

                    // The responsibilities list is added last; it brings its own separator line,
                    // independent of first.
                    if (itemData.zustaendigkeiten != null && itemData.zustaendigkeiten.Count > 0) {
                        getZustaendigkeit(AppResourceTexts.lblZustaendigFuer, itemData.zustaendigkeiten);
                    }

                });
            }
        }


        /// <summary>
        /// Adds a separator line, an optional header (omitted when header is empty), and a
        /// non-scrolling list of the given entries. Tapping a row opens it with the getperson
        /// function.
        /// </summary>
        private void getZustaendigkeit(string header, List<zustaendigkeitItem> zustaendigkeitlist) {
            if (zustaendigkeitlist != null && zustaendigkeitlist.Count > 0) {
                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                TextLabel headerLabel = null;

                if (!String.IsNullOrEmpty(header)) {
                    headerLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);

                    headerLabel.Text = header;
                }

                TorreviaListView lvZustaendigkeit = new TorreviaListView();
                lvZustaendigkeit.CanScroll = false;
                lvZustaendigkeit.ItemTapped += (sender, e) => {
                    DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.getperson);
                    // Clears the selection after each tap so the tapped row does not stay shown as
                    // selected.
                    lvZustaendigkeit.SelectedItem = null;
                };

                lvZustaendigkeit.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                // Rows alternate between the even and odd versions of the simple item template.
                var dt = new AlternateColorDataTemplateSelector();
                dt.EvenTemplate = getSimpleItemTemplate(true);
                dt.OddTemplate = getSimpleItemTemplate(false);

                lvZustaendigkeit.ItemTemplate = dt;

                // The entries are copied into a new ObservableCollection typed as itemBase, which
                // is what the tap handler casts to.
                lvZustaendigkeit.ItemsSource = new ObservableCollection<itemBase>(zustaendigkeitlist);
                addContainer(ContainerType.ListOnDetail, lvZustaendigkeit, headerLabel);
            }
        }
    }
}
