/*
 * Loads one committee's detail record and shows its header, HTML text, and the first chair, deputy
 * and secretary. Depending on the record's show flags, it then fetches up to three further person
 * lists: members, substitute members and advisory members. Each list uses its own typ id and is
 * appended as a titled section. Network calls block on Result, and every view change is posted to
 * the main thread in the order the sections are prepared. getPersonal builds each person section,
 * and tapping a person calls DoSwitchContent to open detailPerson.
 */
using Gem2Go.views;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class gremiumDetailView : MasterDetailView
    {
        /// <summary>
        /// Filled off the main thread before any UI work is posted, then read by each posted
        /// lambda.
        /// </summary>
        gremiumItem itemData { get; set; }
        public gremiumDetailView()
        {
        }

        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Acts only on ItemTappedEventArgs. It asks to switch to the generic view for fnkt,
        /// keeping the current KachelPosition, and passes the tapped row as the source item.
        /// </summary>
        protected virtual void DoSwitchContent(Object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt)
        {
            if (e is ItemTappedEventArgs)
            {
                OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = fnkt, KachelPosition = _loaderData.KachelPosition, SourceItemData = (itemBase)(((ItemTappedEventArgs)e).Item) });
            }
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Only gremium[0] is used; its onr and role type ids drive the later person requests.
            List<jsonGremiumItem> gremium = connection.getDataList<jsonGremiumItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            if ((gremium != null) && (gremium.Count > 0))
            {
                itemData = new gremiumItem();
                itemData.loadFromJson(connection.Gnr, false, gremium[0]);

                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadStartElements(itemData.foto, itemData.Title);

                    if (!string.IsNullOrEmpty(itemData.text))
                    {
                        WebViewRender htmlText = new WebViewRender();
                        htmlText.HtmlBodyContent = itemData.text;
                        addContainer(ContainerType.FullWidth, htmlText);
                    }


                    // The leadership section holds at most three people, the first of each role
                    // list. It is passed a null header, so getPersonal adds no heading label.
                    ObservableCollection<itemBase> personSqlList = new ObservableCollection<itemBase>();
                    if ((itemData.obmann != null) && (itemData.obmann.Count > 0))
                        personSqlList.Add(itemData.obmann[0]);
                    if ((itemData.obmannStv != null) && (itemData.obmannStv.Count > 0))
                        personSqlList.Add(itemData.obmannStv[0]);
                    if ((itemData.schriftfuehrer != null) && (itemData.schriftfuehrer.Count > 0))
                        personSqlList.Add(itemData.schriftfuehrer[0]);
                    if (personSqlList.Count > 0)
                        getPersonal(null, personSqlList);
                });
                // Each show flag triggers a separate blocking request to
                // listFuehrungsgremienpersoenlichkeiten. The request uses the committee's onr and
                // a role-specific typ, here mitgliedertypid.
                if (itemData.showMitglieder)
                {
                    List<jsonFuehrungsPersonListItem> mitgliederlist = connection.getDataList<jsonFuehrungsPersonListItem>(Gem2GoHttpConnection.Gem2GoFunktion.listFuehrungsgremienpersoenlichkeiten.ToString(), new KeyValuePair<string, string>("detailonr", ((jsonDataItem)gremium[0]).onrAsInt.ToString()), new KeyValuePair<string, string>("typ", gremium[0].mitgliedertypid.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
                    ObservableCollection<itemBase> mitgliederSqlList = new ObservableCollection<itemBase>();
                    // A null response is treated as empty. Entries without a Person are skipped,
                    // and only Person[0] of each entry is kept.
                    foreach (jsonFuehrungsPersonListItem jsonperson in mitgliederlist ?? new List<jsonFuehrungsPersonListItem>())
                    {
                        fuehrungspersonItem fuehrungsPerson = new fuehrungspersonItem();
                        fuehrungsPerson.loadFromJson(connection.Gnr, true, jsonperson);
                        if ((fuehrungsPerson.Person != null) && (fuehrungsPerson.Person.Count > 0))
                            mitgliederSqlList.Add(fuehrungsPerson.Person[0]);
                    }
                    // The collection was just created, so the section is always posted;
                    // getPersonal then drops it if no person was collected.
                    if (mitgliederSqlList != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The resource label is used only when mitgliederbez is null; an empty
                            // bez reaches getPersonal and produces no header label.
                            getPersonal((itemData.mitgliederbez != null) ? itemData.mitgliederbez : AppResourceTexts.lblMitglieder, mitgliederSqlList);
                        });
                    }
                }

                if (itemData.showMitgliederErsatz)
                {
                    // Same flow as the member list, but filtered by ersatzmitgliedertypid and
                    // titled with mitgliederErsatzbez or the substitute-member label.
                    List<jsonFuehrungsPersonListItem> mitgliederlist = connection.getDataList<jsonFuehrungsPersonListItem>(Gem2GoHttpConnection.Gem2GoFunktion.listFuehrungsgremienpersoenlichkeiten.ToString(), new KeyValuePair<string, string>("detailonr", ((jsonDataItem)gremium[0]).onrAsInt.ToString()), new KeyValuePair<string, string>("typ", gremium[0].ersatzmitgliedertypid.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
                    ObservableCollection<itemBase> ersatzmitgliederSqlList = new ObservableCollection<itemBase>();
                    foreach (jsonFuehrungsPersonListItem jsonperson in mitgliederlist ?? new List<jsonFuehrungsPersonListItem>())
                    {
                        fuehrungspersonItem fuehrungsPerson = new fuehrungspersonItem();
                        fuehrungsPerson.loadFromJson(connection.Gnr, true, jsonperson);
                        if ((fuehrungsPerson.Person != null) && (fuehrungsPerson.Person.Count > 0))
                            ersatzmitgliederSqlList.Add(fuehrungsPerson.Person[0]);
                    }
                    if (ersatzmitgliederSqlList != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            getPersonal((itemData.mitgliederErsatzbez != null) ? itemData.mitgliederErsatzbez : AppResourceTexts.lblErsatzmitglieder, ersatzmitgliederSqlList);
                        });
                    }
                }


                if (itemData.showMitgliederBeratung)
                {
                    // Same flow again, using beratendemitgliedertypid and the advisory-member
                    // label.
                    List<jsonFuehrungsPersonListItem> mitgliederlist = connection.getDataList<jsonFuehrungsPersonListItem>(Gem2GoHttpConnection.Gem2GoFunktion.listFuehrungsgremienpersoenlichkeiten.ToString(), new KeyValuePair<string, string>("detailonr", ((jsonDataItem)gremium[0]).onrAsInt.ToString()), new KeyValuePair<string, string>("typ", gremium[0].beratendemitgliedertypid.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
                    ObservableCollection<itemBase> beratendeMitgliederSqlList = new ObservableCollection<itemBase>();
                    foreach (jsonFuehrungsPersonListItem jsonperson in mitgliederlist ?? new List<jsonFuehrungsPersonListItem>())
                    {
                        fuehrungspersonItem fuehrungsPerson = new fuehrungspersonItem();
                        fuehrungsPerson.loadFromJson(connection.Gnr, true, jsonperson);
                        if ((fuehrungsPerson.Person != null) && (fuehrungsPerson.Person.Count > 0))
                            beratendeMitgliederSqlList.Add(fuehrungsPerson.Person[0]);
                    }
                    if (beratendeMitgliederSqlList != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            getPersonal((itemData.beratendemitgliederbez != null) ? itemData.beratendemitgliederbez : AppResourceTexts.lblBeratendeMitglieder, beratendeMitgliederSqlList);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Appends one person section: a separator line, an optional header label, and a
        /// non-scrolling list sized to show every row. A null or empty list adds nothing, not even
        /// the separator.
        /// </summary>
        void getPersonal(string header, ObservableCollection<itemBase> personlist)
        {
            if ((personlist != null) && (personlist.Count > 0))
            {
                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                TextLabel vmHeader = null;
                if (!string.IsNullOrEmpty(header))
                {
                    vmHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                    vmHeader.Text = header;
                }
                TorreviaListView lvPersons = new TorreviaListView(false);
                // With scrolling off, the list relies on the explicit HeightRequest below to show
                // all rows inside the page.
                lvPersons.CanScroll = false;

                lvPersons.ItemTapped += (object sender, ItemTappedEventArgs e) =>
                {
                    DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.detailPerson);
                    // The selection is cleared after switching so the row does not stay
                    // highlighted.
                    lvPersons.SelectedItem = null;
                };
                lvPersons.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                // The height is a fixed padding of 10 times reduzeFaktor plus one row height per
                // person. Example: row height 60, reduzeFaktor 1, three persons gives 10 + 180 =
                // 190.
                lvPersons.HeightRequest = (10 * LayoutSettings.reduzeFaktor) + ((LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem)) * personlist.Count);
                AlternateColorDataTemplateSelector dts = new AlternateColorDataTemplateSelector();
                // Even and odd rows get separate templates for alternating colours; the third
                // argument is false only when running as FensaRen.
                dts.EvenTemplate = getPersonItemTemplateItem(true, true, ((App.ApplicationRunAs != App.AppRunAs.FensaRen)));
                dts.OddTemplate = getPersonItemTemplateItem(false, true, ((App.ApplicationRunAs != App.AppRunAs.FensaRen)));
                lvPersons.ItemTemplate = dts;
                lvPersons.ItemsSource = personlist;

                // The header label goes with the container and may be null.
                addContainer(ContainerType.ListOnDetail, lvPersons, vmHeader);
            }
        }
    }
}
