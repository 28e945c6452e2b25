using MvvmHelpers;
using Newtonsoft.Json;
using Plugin.NFC;
using Syncfusion.XForms.Chart;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Expander = Xamarin.Forms.Expander;

namespace Gem2Go.views
{
    public abstract partial class MasterDetailView : ViewContainer
    {
        /// <summary>
        /// Members take implicit values in declaration order, so inserting or reordering one
        /// changes the number of every member after it.
        /// </summary>
        public enum ActionType {
            PushTagAdd,
            PushTagDel,
            Telefon,
            Mail,
            Calender,
            Web,
            CalenderEvents,
            File,
            Contact,
            AppFunction,
            scrollViewScrollToPosKalender,
            scrollViewScrollToPosAnhang,
            Review,
            StartSchnitzeljagd,
            SNLogin,
            Bestenliste,
            ResetSchnitzeljagd,
            NextSnPoi,
            NotAvaliableYes,
            NotAvaliableNo,
            Filter,
            Provider,
            Share,
            Info,
            VereinAbo,
            Firma,
            GutscheinScannen,
            BonusFavoriten,
            BonusWeltInfo,
            BonusFlashLight,
            BonusAbo,
            Reminder,
            ShopUrl,
            DetailPage,
            BonusUnternehmen,
            VAAnmeldung,
            Text,
            // a date's reminder switch hands its push tag on like any push switch
            AddToCalendar = PushTagAdd,
            RemoveFromCalendar = PushTagDel
        };
        protected enum ContactBlockVerwendung { Kontakt, Vorstand, Ansprechperson };
        /// <summary>
        /// Layout kinds a screen element can be placed with.
        /// </summary>
        public enum ContainerType { Content, ContentToRight, Line, FullWidth, ListOnDetail, FormInput, ListRow, FullScreen, EmptySpacer };
        public delegate void SwitchBonusFlashDelegate(object sender, EventArgs e);
#if false // decompiler closure of GetWebViewExpander (MasterDetailView.NestedTypesAndHelpers.cs), unreferenced
        private sealed partial class aaw
        {
            /// <summary>
            /// Runs when the expander is toggled and restyles the header to match its new state:
            /// open shows an up chevron on the main bonus colour, closed shows a down chevron on
            /// the odd-row background.
            /// </summary>
            internal void fhi(object s, System.EventArgs e)
            {
                // This is cleared on every toggle, whichever way the expander moves.
                this.isExpanded = false;
                if (this.expander.IsExpanded)
                {
                    imgFontExpander.Text = FontAwesome.FAChevronUp;
                    lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    gridHeader.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainColor"));
                    /*iOS hat hier beim 1. mal ausklappen masiven content-clipping-fehler -> macht man bei den Androids erst, wenns ausgeklappt ist -> machen wir deswegen hier vorher manuell*/
                    if (Device.RuntimePlatform == "iOS")
                        wvr.HtmlBodyContent = !string.IsNullOrEmpty(this.htmlText) ? this.htmlText + ((this.htmlText.EndsWith("</p>")) ? "<br />" : "<br /><br />") : "";
                    else
                        Task.Factory.StartNew(async () =>
                        {
                            // On platforms other than iOS the size is recalculated only after a
                            // 200 ms pause, so the content has time to lay out first. The call is
                            // then marshalled back to the main thread, because ForceUpdateSize
                            // touches the UI from a worker task.
                            await Task.Delay(200);
                            Device.BeginInvokeOnMainThread(() => {
                                expander.ForceUpdateSize();
                            });
                        });
                }
                else {
                    // The closed state uses the same three bindings as the open state, so the
                    // header keeps following theme changes.
                    imgFontExpander.Text = FontAwesome.FAChevronDown;
                    lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                    imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                    gridHeader.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                } 
            }
        }
#endif
    }
}
