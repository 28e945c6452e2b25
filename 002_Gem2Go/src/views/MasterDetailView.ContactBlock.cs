/*
 * Builds a vertical block of labels that shows one contact record on a detail page: an optional
 * header, the designation, the name, two address lines, phone, fax, e-mail, PEC and web entries.
 * Empty fields produce no label, so the block holds only lines that have content. Phone, mail, PEC
 * and web labels can get tap recognizers that pass an ActionLoadEventArgs to OnSwitchContent,
 * which decides how to call, mail or open the entry. Tap actions are left out on kiosk
 * installations (App.KioskGnr other than 0), and phone taps also need the phone idiom. The caller
 * gets either the filled StackLayout or null when the block would be too sparse to show.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Gem2Go.Contracts;
using Newtonsoft.Json;
using ZXing;
using ZXing.Common;
using Xamarin.Forms.Maps;
using MvvmHelpers;
using ZXing.Mobile;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms.PancakeView;
using Syncfusion.SfChart.XForms;
using System.Net.Http;
using Gem2Go.Api.TalberexMobileApi;
using Newtonsoft.Json.Linq;
using Syncfusion.SfListView.XForms;
using FFImageLoading.Forms;

namespace Gem2Go.views
{
    public abstract partial class MasterDetailView : ViewContainer
    {
        /// <summary>
        /// Returns the block, or null when it has too few children (see the final check). The data
        /// argument must not be null, since its members are read without a check; Header may be
        /// null or empty and is then skipped.
        /// </summary>
        protected StackLayout addContactBlock(string Header, ContactBlockData data)
        {
            StackLayout ret = new StackLayout();

            // The header label is always created, but it is added only if the header text is
            // non-empty, so it counts toward the final child count only then.
            TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock, null);
            lbl.Text = Header;
            if (!string.IsNullOrEmpty(lbl.Text)) { ret.Children.Add(lbl); }

            if (!string.IsNullOrEmpty(data.Bezeichnung))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold, null);
                lbl.Text = string.Format("{0}", data.Bezeichnung);
                ret.Children.Add(lbl);
            }

            // A separating space is added only once the builder already has text, so missing parts
            // leave no double spaces. Example: "Dr.", "Anna", "Muster" give "Dr. Anna Muster".
            StringBuilder sb = new StringBuilder(); // Namen des Ansprechpartners zusammenfügen
            if (!String.IsNullOrEmpty(data.TitelVorangestellt)) { sb.AppendFormat("{0}{1}", (sb.Length > 0 ? " " : ""), data.TitelVorangestellt); }
            if (!String.IsNullOrEmpty(data.Vorname)) { sb.AppendFormat("{0}{1}", (sb.Length > 0 ? " " : ""), data.Vorname); }
            if (!String.IsNullOrEmpty(data.Nachname)) { sb.AppendFormat("{0}{1}", (sb.Length > 0 ? " " : ""), data.Nachname); }
            // The trailing title is joined with a comma instead of a space; with "MSc" the example
            // above becomes "Dr. Anna Muster, MSc".
            if (!String.IsNullOrEmpty(data.TitelNachgestellt)) { sb.AppendFormat(", {0}", data.TitelNachgestellt); }
            if (sb.Length > 0)
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold, null);
                lbl.Text = sb.ToString().Trim();
                ret.Children.Add(lbl);
            }

            // Each part gets a trailing space that the later Trim removes, e.g. "Hauptstraße" and
            // "5" give "Hauptstraße 5", and a lone street gives just the street.
            StringBuilder adr = new StringBuilder(); // Adresse zusammenstellen
            if (!String.IsNullOrEmpty(data.Strasse)) { adr.AppendFormat("{0} ", data.Strasse); }
            if (!String.IsNullOrEmpty(data.Hausnummer)) { adr.AppendFormat("{0} ", data.Hausnummer); }
            if (adr.Length > 0)
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                lbl.Text = adr.ToString().Trim();
                ret.Children.Add(lbl);
            }
            // The second address line follows the same pattern with postal code and place, e.g.
            // "1010" and "Wien" give "1010 Wien".
            StringBuilder adrort = new StringBuilder(); // Adresse zusammenstellen
            if (!String.IsNullOrEmpty(data.Plz)) { adrort.AppendFormat("{0} ", data.Plz); }
            if (!String.IsNullOrEmpty(data.Ort)) { adrort.AppendFormat("{0} ", data.Ort); }
            if (adrort.Length > 0)
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                lbl.Text = adrort.ToString().Trim();
                ret.Children.Add(lbl);
            }


            #region Telefon 1 u 2
            if (!string.IsNullOrEmpty(data.Telefon1) || !string.IsNullOrEmpty(data.Telefon2))
            {
                if (!string.IsNullOrEmpty(data.Telefon1))
                {
                    lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                    // The caption is the plain phone caption when only this number exists, and the
                    // numbered caption when both numbers are present, so a single number is never
                    // labelled as "1".
                    lbl.Text = string.Format("{0}: {1}", string.IsNullOrEmpty(data.Telefon2) ? AppResourceTexts.contactBlockTelefon : AppResourceTexts.contactBlockTelefon1, data.Telefon1);
                    ret.Children.Add(lbl);
                    // Telefonnummernklick nur auf NICHT-Kiosk-Smartphones
                    if (Device.Idiom == TargetIdiom.Phone && App.KioskGnr == 0)
                    {
                        TapGestureRecognizer tgr = new TapGestureRecognizer();
                        // The handler reads tgr.CommandParameter when the tap happens, not when it
                        // subscribes, so it sees the value set on the next statement.
                        tgr.Tapped += (sender, e) => { OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter); };
                        // Only the number and the name parts are copied into the action payload;
                        // address, mail and web fields stay unset.
                        tgr.CommandParameter = new MasterDetailView.ActionLoadEventArgs
                        {
                            TypeOfAction = ActionType.Telefon,
                            // nur für Anruf brauchte Telefonnummer
                            ActionValue = new ContactData
                            {
                                Telefon1 = data.Telefon1,
                                TitelVorangestellt = data.TitelVorangestellt,
                                TitelNachgestellt = data.TitelNachgestellt,
                                Vorname = data.Vorname,
                                Nachname = data.Nachname
                            }
                        };
                        // Without this step the label would show the number but would not react to
                        // taps.
                        lbl.GestureRecognizers.Add(tgr);
                    }
                }
                if (!string.IsNullOrEmpty(data.Telefon2))
                {
                    lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                    // Mirrors the first number: plain caption if Telefon1 is empty, numbered
                    // caption if both exist.
                    lbl.Text = string.Format("{0}: {1}", string.IsNullOrEmpty(data.Telefon1) ? AppResourceTexts.contactBlockTelefon : AppResourceTexts.contactBlockTelefon2, data.Telefon2);
                    ret.Children.Add(lbl);
                    // Telefonnummernklick nur auf NICHT-Kiosk-Smartphones
                    if (Device.Idiom == TargetIdiom.Phone && App.KioskGnr == 0)
                    {
                        TapGestureRecognizer tgr = new TapGestureRecognizer();
                        tgr.Tapped += (sender, e) => { OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter); };
                        // The second number goes into the Telefon1 slot of the payload, so the
                        // handler can read a single field for either number.
                        tgr.CommandParameter = new MasterDetailView.ActionLoadEventArgs
                        {
                            TypeOfAction = ActionType.Telefon,
                            // nur für Anruf brauchte Telefonnummer
                            ActionValue = new ContactData
                            {
                                Telefon1 = data.Telefon2,
                                TitelVorangestellt = data.TitelVorangestellt,
                                TitelNachgestellt = data.TitelNachgestellt,
                                Vorname = data.Vorname,
                                Nachname = data.Nachname
                            }
                        };
                        lbl.GestureRecognizers.Add(tgr);
                    }
                }
            }
            #endregion

            #region Fax
            // Fax is shown as text only and never gets a tap action, on any device.
            if (!string.IsNullOrEmpty(data.FaxNummer))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                lbl.Text = string.Format("{0}: {1}", AppResourceTexts.contactBlockFax, data.FaxNummer);
                ret.Children.Add(lbl);
            }
            #endregion

            #region E-Mail u E-Mail-privat
            // E-mail taps depend only on the kiosk setting, not on the device idiom, so tablets
            // and desktops get them as well.
            if (!string.IsNullOrEmpty(data.EMail) || !string.IsNullOrEmpty(data.EMailPrivat))
            {
                if (!string.IsNullOrEmpty(data.EMail))
                {
                    lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                    lbl.Text = string.Format("{0}: {1}", AppResourceTexts.contactBlockEMail, data.EMail);
                    ret.Children.Add(lbl);
                    // Mailadresse versenden nur auf NICHT-Kiosk-Geräten
                    if (App.KioskGnr == 0)
                    {
                        TapGestureRecognizer tgr = new TapGestureRecognizer();
                        tgr.Tapped += (sender, e) => { OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter); };
                        tgr.CommandParameter = new MasterDetailView.ActionLoadEventArgs
                        {
                            TypeOfAction = ActionType.Mail,
                            ActionValue = new ContactData
                            {
                                EMail = data.EMail,
                                TitelVorangestellt = data.TitelVorangestellt,
                                TitelNachgestellt = data.TitelNachgestellt,
                                Vorname = data.Vorname,
                                Nachname = data.Nachname
                            }
                        };
                        lbl.GestureRecognizers.Add(tgr);
                    }
                }
                // The private address follows the same steps as the main one: its own caption, and
                // its value passed in the EMail field of the payload.
                if (!string.IsNullOrEmpty(data.EMailPrivat))
                {
                    lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                    lbl.Text = string.Format("{0}: {1}", AppResourceTexts.contactBlockEMailPrivat, data.EMailPrivat);
                    ret.Children.Add(lbl);
                    // Mailadresse versenden nur auf NICHT-Kiosk-Geräten
                    if (App.KioskGnr == 0)
                    {
                        TapGestureRecognizer tgr = new TapGestureRecognizer();
                        tgr.Tapped += (sender, e) => { OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter); };
                        tgr.CommandParameter = new MasterDetailView.ActionLoadEventArgs
                        {
                            TypeOfAction = ActionType.Mail,
                            ActionValue = new ContactData
                            {
                                EMail = data.EMailPrivat,
                                TitelVorangestellt = data.TitelVorangestellt,
                                TitelNachgestellt = data.TitelNachgestellt,
                                Vorname = data.Vorname,
                                Nachname = data.Nachname
                            }
                        };
                        lbl.GestureRecognizers.Add(tgr);
                    }
                }
            }
            #endregion

            #region Postnet Pec
            // The PEC address is handled like an ordinary mail address: it is passed in the EMail
            // field with ActionType.Mail.
            if (!string.IsNullOrEmpty(data.PEC))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                lbl.Text = string.Format("{0}: {1}", AppResourceTexts.contactBlockPEC, data.PEC);
                ret.Children.Add(lbl);
                if (App.KioskGnr == 0)
                {
                    // Mailadresse versenden
                    TapGestureRecognizer tgr = new TapGestureRecognizer();
                    tgr.Tapped += (sender, e) => { OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter); };
                    tgr.CommandParameter = new MasterDetailView.ActionLoadEventArgs
                    {
                        TypeOfAction = ActionType.Mail,
                        ActionValue = new ContactData
                        {
                            EMail = data.PEC,
                            TitelVorangestellt = data.TitelVorangestellt,
                            TitelNachgestellt = data.TitelNachgestellt,
                            Vorname = data.Vorname,
                            Nachname = data.Nachname
                        }
                    };
                    lbl.GestureRecognizers.Add(tgr);
                }
            }

            #endregion

            #region Homepage
            // The label shows WebBez when it is set, otherwise the raw address.
            if (!string.IsNullOrEmpty(data.Web))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                lbl.Text = string.Format("{0}: {1}", AppResourceTexts.contactBlockWeb, !string.IsNullOrEmpty(data.WebBez) ? data.WebBez : data.Web);
                ret.Children.Add(lbl);

                // Homepage öffnen (auf NICHT-Kiosk-Geräten)
                if (App.KioskGnr == 0)
                {
                    TapGestureRecognizer tgr = new TapGestureRecognizer();
                    tgr.Tapped += (sender, e) => { OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter); };
                    // Unlike the other actions, the payload here is the bare web address string
                    // rather than a ContactData object, so the handler must expect a string for
                    // ActionType.Web.
                    tgr.CommandParameter = new MasterDetailView.ActionLoadEventArgs
                    {
                        TypeOfAction = ActionType.Web,
                        ActionValue = data.Web
                    };
                    lbl.GestureRecognizers.Add(tgr);
                }
            }
            #endregion

            // wenn nur die Bezeichnung enthalten ist, diese nicht zurückliefern
            int ergAnz = base.GetType() == typeof(sprechzeitenDetailView) ? 0 : 1; // in Sprechzeitenblöcken können auch nur Beschriftung (mit Namen von der Zeit, von und bis) enthalten sein
            // GetType returns the runtime type, and the comparison is for that exact type. In most
            // views a block with only one child is dropped, whether that child is the header, the
            // designation or anything else. Example: header plus one phone gives 2 > 1, so the
            // block is returned, while a header alone gives 1 > 1, which is false, so null is
            // returned. In sprechzeitenDetailView any single child is enough, and an empty block
            // still returns null because 0 > 0 is false.
            return ret.Children.Count > ergAnz ? ret : null;
        }
    }

}
