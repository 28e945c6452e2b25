/*
 * Builds the detail page for one amtlicherTermin record. It fetches the record, then on the main
 * thread adds file and calendar actions and a subtitle built from the first date. It then adds the
 * location and the HTML text below the header.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xamarin.Forms;

namespace Gem2Go.views
{
    public class amtlicherTerminDetailView : MasterDetailView
    {
        private amtlicherTerminItem itemData { get; set; }

        public amtlicherTerminDetailView() : base()
        {
            this.itemData = null;
        }

        public override bool CanShare()
        {
            return true;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Waits with .Result for the record, looked up by detail onr and onrgnr.
            List<jsonAmtlicherTermin> terminlist = connection.getDataList<jsonAmtlicherTermin>(data.Funktion.ToString(), new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())
            }).Result;
            // Uses only the first record when several come back; a null or empty result leaves the
            // page empty.
            if (terminlist != null && terminlist.Count> 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    bool bContentAdded = false;
                    this.itemData = new amtlicherTerminItem();
                    this.itemData.loadFromJson(connection.Gnr, false, terminlist[0]);

                    // Null when the record has no dates; then no calendar action is added and the
                    // subtitle stays empty.
                    gem2go.data.json.VeranstaltungDatum termin = this.itemData.Dates.FirstOrDefault();

                    if (!String.IsNullOrEmpty(this.itemData.Datei))
                    {
                        bContentAdded = false;
                        this.addActionBarItem(ActionType.File, new FileData()
                        {
                            FileUrl = this.itemData.Datei,
                            FileSize = this.itemData.DateiSize,
                            FileBez = this.itemData.DateiBez,
                            FileExtension = this.itemData.DateiExtension
                        }, AppResourceTexts.lblFile, null, null, false);
                    }

                    // The calendar action receives the whole item, not just the first date.
                    if (termin != null)
                    {
                        this.addActionBarItem(ActionType.CalenderEvents, this.itemData, null, null, null, false);
                    }

                    //Termin
                    StringBuilder sbTerminPlan = new StringBuilder();
                    if (termin != null)
                    {
                        // Prefixes lblTerminNext only when the record has more than one date.
                        if (this.itemData.Dates.Count > 1)
                            sbTerminPlan.Append(AppResourceTexts.lblTerminNext + " ");
                        // DayOfWeek counts from Sunday = 0, so the argument runs 1 to 7. For
                        // example, a Wednesday start passes 4, followed by a date such as
                        // "05.03.2025".
                        sbTerminPlan.AppendFormat("{0}: {1}", AppResourceTexts.lblTermin, this.TextDayLong((int)termin.dtVon.DayOfWeek + 1) + " " + termin.dtVon.ToString("dd.MM.yyyy"));
                        if (this.itemData.ShowTime)
                        {
                            if (this.itemData.Dates.First().isGanztaegig)
                                sbTerminPlan.Append(AppResourceTexts.lblAllDay);
                            else
                            {
                                // An end time of exactly 23:59:59 shows only the start through
                                // lblTimeFrom. Otherwise both times are shown: 09:00 to 11:30
                                // gives " 09:00 - 11:30".
                                if((this.itemData.Dates.First().dtBis.Hour == 23) && (this.itemData.Dates.First().dtBis.Minute == 59) && (this.itemData.Dates.First().dtBis.Second == 59))
                                    sbTerminPlan.AppendFormat(AppResourceTexts.lblTimeFrom, this.itemData.Dates.First().dtVon.ToString("HH:mm"));
                                else
                                    sbTerminPlan.AppendFormat(" {0} - {1}", this.itemData.Dates.First().dtVon.ToString("HH:mm"), this.itemData.Dates.First().dtBis.ToString("HH:mm"));
                            }
                        }
                    }
                    // Must follow the action bar calls, since it passes true only when
                    // hasActionBarItems finds none. sbTerminPlan is passed as the subtitle.
                    this.LoadStartElements(null, this.itemData.Title, sbTerminPlan.ToString(), !this.hasActionBarItems(), true, true, false);
                    this.addActionsGrid(false);

                    if (!String.IsNullOrEmpty(this.itemData.Ort))
                    {
                        TextLabel ctl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        ctl.Text = AppResourceTexts.lblOrt + ": " + this.itemData.Ort;
                        this.addContainer(ContainerType.Content, ctl);
                    }

                    if (!String.IsNullOrEmpty(this.itemData.Text))
                    {
                        // bContentAdded is false on every path to this point, so no separator is
                        // added above the text.
                        if (bContentAdded)
                            this.addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine(), null, null, null);
                        bContentAdded = true;

                        WebViewRender ctlText = new WebViewRender(false, false, true);
                        ctlText.HtmlBodyContent = this.itemData.Text;
                        this.addContainer(ContainerType.FullWidth, ctlText);
                    }
                });
            }
        }
    }
}
