/*
 * Builds the themed contact card stack for a detail view and works out push reminder times.
 * addContactBlockBonus first collects a header, a designation, a name line and address lines into
 * one rounded panel, and that panel can open a contact action when tapped. It then appends one
 * rounded panel each for phone, mail, PEC and web values, and the phone, mail and web panels raise
 * OnSwitchContent when tapped. UpdatePushes and GetPushDate map each active push switch to a
 * comparable date relative to 2000-01-01, and GetRemindTime turns a push tag into a localized
 * reminder label with its time.
 */
using System;
using System.Linq;
using System.Text;
using gem2go.data;
using gem2go.data.sql;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using PancakeView = Xamarin.Forms.PancakeView;

namespace Gem2Go.views
{
    public abstract partial class MasterDetailView : ViewContainer
    {
        /// <summary>
        /// Returns an outer StackLayout of PancakeView frames, or null when data yields no child at
        /// all, so callers must handle null. Each frame wraps an inner StackLayout with the same
        /// padding and the odd background binding, set against the outer even background. The
        /// frames are added in a fixed order: name/address, phone 1, phone 2, mail, private mail,
        /// PEC, web. A field that is null or empty produces no frame.
        /// </summary>
        protected StackLayout addContactBlockBonus(string Header, ContactBlockData data, ContactBlockVerwendung verwendung)
        {
            // The outer block's spacing reuses the detail top spacing, so the gaps between the
            // rounded frames match the inner top padding.
            StackLayout contactBlock = new StackLayout() { Spacing = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop) };
            contactBlock.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
            // This label object is reused through the method, and each section asks LayoutSettings
            // for a fresh one before filling it. If Header is empty, this first instance is
            // dropped without being added to any layout.
            TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            StackLayout nestedContactBlock = new StackLayout()
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
            };
            nestedContactBlock.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

            lbl.Text = Header;
            if (!string.IsNullOrEmpty(lbl.Text))
                nestedContactBlock.Children.Add(lbl);

            if (!string.IsNullOrEmpty(data.Bezeichnung))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = string.Format("{0}", data.Bezeichnung);
                nestedContactBlock.Children.Add(lbl);
            }

            // Joins the leading title, first name and last name with single spaces, and only puts
            // a space in front of a part when something was written before it. The trailing title
            // is attached with a comma. Example: "Dr.", "Anna", "Muster", "MSc" gives "Dr. Anna
            // Muster, MSc".
            StringBuilder sb1Row = new StringBuilder();
            if (!string.IsNullOrEmpty(data.TitelVorangestellt))
            {
                sb1Row.AppendFormat("{0}{1}", (sb1Row.Length > 0 ? " " : ""), data.TitelVorangestellt);
            }
            if (!string.IsNullOrEmpty(data.Vorname))
            {
                sb1Row.AppendFormat("{0}{1}", (sb1Row.Length > 0 ? " " : ""), data.Vorname);
            }
            if (!string.IsNullOrEmpty(data.Nachname))
            {
                sb1Row.AppendFormat("{0}{1}", (sb1Row.Length > 0 ? " " : ""), data.Nachname);
            }
            if (!string.IsNullOrEmpty(data.TitelNachgestellt))
            {
                sb1Row.AppendFormat(", {0}", data.TitelNachgestellt);
            }
            if (sb1Row.Length > 0)
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = sb1Row.ToString().Trim();
                nestedContactBlock.Children.Add(lbl);
            }

            // Each present part is written with a trailing space, which Trim removes afterwards.
            // Street "Main Street" and number "5" give "Main Street 5", and a number alone gives
            // just "5".
            StringBuilder sbStrasse = new StringBuilder();
            if (!string.IsNullOrEmpty(data.Strasse))
            {
                sbStrasse.AppendFormat("{0} ", data.Strasse);
            }
            if (!string.IsNullOrEmpty(data.Hausnummer))
            {
                sbStrasse.AppendFormat("{0} ", data.Hausnummer);
            }
            if (sbStrasse.Length > 0)
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = sbStrasse.ToString().Trim();
                nestedContactBlock.Children.Add(lbl);
            }

            // Postal code and place follow the same pattern, so "1010" and "Vienna" become "1010
            // Vienna".
            StringBuilder sbOrt = new StringBuilder();
            if (!string.IsNullOrEmpty(data.Plz))
            {
                sbOrt.AppendFormat("{0} ", data.Plz);
            }
            if (!string.IsNullOrEmpty(data.Ort))
            {
                sbOrt.AppendFormat("{0} ", data.Ort);
            }
            if (sbOrt.Length > 0)
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = sbOrt.ToString().Trim();
                nestedContactBlock.Children.Add(lbl);
            }

            // add kontaktdialog
            if (nestedContactBlock.Children.Count > 0)
            {
                // cData stays null unless the case for verwendung finds enough data, and a null
                // value leaves the frame visible but without a tap handler.
                ContactData cData = null;
                switch (verwendung)
                {
                    // For Kontakt, the action is offered when any phone, the street or the mail is
                    // present. In the ContactData built here, data.Telefon1 goes to Mobile and
                    // data.Telefon2 goes to Telefon1, and only Nachname and Web are taken from the
                    // name and web fields.
                    case ContactBlockVerwendung.Kontakt:
                        if (!string.IsNullOrEmpty(data.Telefon1) || !string.IsNullOrEmpty(data.Telefon2)
                            || !string.IsNullOrEmpty(data.Strasse) || !string.IsNullOrEmpty(data.EMail))
                        {
                            cData = new ContactData()
                            {
                                Nachname = data.Nachname,
                                Mobile = data.Telefon1,
                                Telefon1 = data.Telefon2,
                                Strasse = data.Strasse,
                                Hausnummer = data.Hausnummer,
                                Plz = data.Plz,
                                Ort = data.Ort,
                                EMail = data.EMail,
                                Web = data.Web
                            };
                        }
                        break;

                    // For Vorstand, the action needs data.Telefon1, and it carries the full name
                    // with both titles but no web address and no second phone.
                    case ContactBlockVerwendung.Vorstand:
                        if (!string.IsNullOrEmpty(data.Telefon1))
                        {
                            cData = new ContactData()
                            {
                                Vorname = data.Vorname,
                                Nachname = data.Nachname,
                                TitelVorangestellt = data.TitelVorangestellt,
                                TitelNachgestellt = data.TitelNachgestellt,
                                Telefon1 = data.Telefon1,
                                Strasse = data.Strasse,
                                Hausnummer = data.Hausnummer,
                                Plz = data.Plz,
                                Ort = data.Ort,
                                EMail = data.EMail
                            };
                        }
                        break;

                    // For Ansprechperson, a first or last name is enough to offer the action, even
                    // when no phone or mail is present.
                    case ContactBlockVerwendung.Ansprechperson:
                        if (!string.IsNullOrEmpty(data.Vorname) || !string.IsNullOrEmpty(data.Nachname))
                        {
                            cData = new ContactData()
                            {
                                Vorname = data.Vorname,
                                Nachname = data.Nachname,
                                TitelVorangestellt = data.TitelVorangestellt,
                                TitelNachgestellt = data.TitelNachgestellt,
                                Telefon1 = data.Telefon1,
                                Strasse = data.Strasse,
                                Hausnummer = data.Hausnummer,
                                Plz = data.Plz,
                                Ort = data.Ort,
                                EMail = data.EMail
                            };
                        }
                        break;
                }

                if (cData != null)
                {
                    // The argument object is built once and stored on the recognizer, and the
                    // handler reads it back at tap time to pass to OnSwitchContent as an
                    // ActionType.Contact request.
                    var tgr = new TapGestureRecognizer();
                    tgr.CommandParameter = new ActionLoadEventArgs() { TypeOfAction = ActionType.Contact, ActionValue = cData };
                    tgr.Tapped += (object sender, EventArgs e) =>
                    {
                        this.OnSwitchContent(sender, (EventArgs)tgr.CommandParameter);
                    };
                    nestedContactBlock.GestureRecognizers.Add(tgr);
                }


                // A borderless, shadowless frame with its corner radius scaled by
                // LayoutSettings.reduzeFaktor. IsClippedToBounds keeps the inner odd background
                // inside the rounded corners.
                PancakeView.PancakeView frame = new PancakeView.PancakeView();
                frame.Border = new PancakeView.Border() { Thickness = 0, Color = Color.Transparent };
                frame.CornerRadius = (10) * LayoutSettings.reduzeFaktor;
                frame.Padding = 0;
                frame.Content = nestedContactBlock;
                frame.HasShadow = false;
                frame.IsClippedToBounds = true;

                contactBlock.Children.Add(frame);
            }



            // A separate frame shows the first phone number. It is tappable only when the device
            // idiom is Phone and App.KioskGnr is 0, so on a tablet or when KioskGnr is not 0 it is
            // a plain label.
            if (!string.IsNullOrEmpty(data.Telefon1))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = data.Telefon1;

                var nestedContactBlock1 = new StackLayout()
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                };
                nestedContactBlock1.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                nestedContactBlock1.Children.Add(lbl);

                if (Device.Idiom == TargetIdiom.Phone && App.KioskGnr == 0)
                {
                    var tgr = new TapGestureRecognizer();
                    // The handler subscribes before CommandParameter is assigned, which works
                    // because the lambda reads tgr.CommandParameter only when a tap happens.
                    tgr.Tapped += (object sender, EventArgs e) =>
                    {
                        this.OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter);
                    };
                    // The Telefon action carries the number in Telefon1 together with the titles
                    // and names, and no address fields.
                    tgr.CommandParameter = new ActionLoadEventArgs()
                    {
                        TypeOfAction = ActionType.Telefon,
                        ActionValue = new ContactData()
                        {
                            Telefon1 = data.Telefon1,
                            TitelVorangestellt = data.TitelVorangestellt,
                            TitelNachgestellt = data.TitelNachgestellt,
                            Vorname = data.Vorname,
                            Nachname = data.Nachname
                        }
                    };
                    nestedContactBlock1.GestureRecognizers.Add(tgr);
                }

                PancakeView.PancakeView frame = new PancakeView.PancakeView();
                frame.Border = new PancakeView.Border() { Thickness = 0, Color = Color.Transparent };
                frame.CornerRadius = (10) * LayoutSettings.reduzeFaktor;
                frame.Padding = 0;
                frame.Content = nestedContactBlock1;
                frame.HasShadow = false;
                frame.IsClippedToBounds = true;

                contactBlock.Children.Add(frame);
            }

            // Same structure as the first phone frame, but the second number is also passed as
            // Telefon1 of the action's ContactData, so the receiving action sees no difference
            // between the two phone rows.
            if (!string.IsNullOrEmpty(data.Telefon2))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = data.Telefon2;

                var nestedContactBlock2 = new StackLayout()
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                };
                nestedContactBlock2.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                nestedContactBlock2.Children.Add(lbl);

                if (Device.Idiom == TargetIdiom.Phone && App.KioskGnr == 0)
                {
                    var tgr = new TapGestureRecognizer();
                    tgr.Tapped += (object sender, EventArgs e) =>
                    {
                        this.OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter);
                    };
                    tgr.CommandParameter = new ActionLoadEventArgs()
                    {
                        TypeOfAction = ActionType.Telefon,
                        ActionValue = new ContactData()
                        {
                            Telefon1 = data.Telefon2,
                            TitelVorangestellt = data.TitelVorangestellt,
                            TitelNachgestellt = data.TitelNachgestellt,
                            Vorname = data.Vorname,
                            Nachname = data.Nachname
                        }
                    };
                    nestedContactBlock2.GestureRecognizers.Add(tgr);
                }


                PancakeView.PancakeView frame = new PancakeView.PancakeView();
                frame.Border = new PancakeView.Border() { Thickness = 0, Color = Color.Transparent };
                frame.CornerRadius = (10) * LayoutSettings.reduzeFaktor;
                frame.Padding = 0;
                frame.Content = nestedContactBlock2;
                frame.HasShadow = false;
                frame.IsClippedToBounds = true;

                contactBlock.Children.Add(frame);
            }

            // Mail rows have no idiom check, only App.KioskGnr == 0, so they are also tappable on
            // tablets, unlike the phone rows.
            if (!string.IsNullOrEmpty(data.EMail))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = data.EMail;

                var nestedContactBlock3 = new StackLayout()
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                };
                nestedContactBlock3.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                nestedContactBlock3.Children.Add(lbl);

                if (App.KioskGnr == 0)
                {
                    var tgr = new TapGestureRecognizer();
                    tgr.Tapped += (object sender, EventArgs e) =>
                    {
                        this.OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter);
                    };
                    tgr.CommandParameter = new ActionLoadEventArgs()
                    {
                        TypeOfAction = ActionType.Mail,
                        ActionValue = new ContactData()
                        {
                            EMail = data.EMail,
                            TitelVorangestellt = data.TitelVorangestellt,
                            TitelNachgestellt = data.TitelNachgestellt,
                            Vorname = data.Vorname,
                            Nachname = data.Nachname
                        }
                    };
                    nestedContactBlock3.GestureRecognizers.Add(tgr);
                }


                PancakeView.PancakeView frame = new PancakeView.PancakeView();
                frame.Border = new PancakeView.Border() { Thickness = 0, Color = Color.Transparent };
                frame.CornerRadius = (10) * LayoutSettings.reduzeFaktor;
                frame.Padding = 0;
                frame.Content = nestedContactBlock3;
                frame.HasShadow = false;
                frame.IsClippedToBounds = true;

                contactBlock.Children.Add(frame);
            }

            // The private mail address is sent as an ActionType.Mail request with the address in
            // EMail, exactly like the main mail row.
            if (!string.IsNullOrEmpty(data.EMailPrivat))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = data.EMailPrivat;

                var nestedContactBlock4 = new StackLayout()
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                };
                nestedContactBlock4.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                nestedContactBlock4.Children.Add(lbl);

                if (App.KioskGnr == 0)
                {
                    var tgr = new TapGestureRecognizer();
                    tgr.Tapped += (object sender, EventArgs e) =>
                    {
                        this.OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter);
                    };
                    tgr.CommandParameter = new ActionLoadEventArgs()
                    {
                        TypeOfAction = ActionType.Mail,
                        ActionValue = new ContactData()
                        {
                            EMail = data.EMailPrivat,
                            TitelVorangestellt = data.TitelVorangestellt,
                            TitelNachgestellt = data.TitelNachgestellt,
                            Vorname = data.Vorname,
                            Nachname = data.Nachname
                        }
                    };
                    nestedContactBlock4.GestureRecognizers.Add(tgr);
                }


                PancakeView.PancakeView frame = new PancakeView.PancakeView();
                frame.Border = new PancakeView.Border() { Thickness = 0, Color = Color.Transparent };
                frame.CornerRadius = (10) * LayoutSettings.reduzeFaktor;
                frame.Padding = 0;
                frame.Content = nestedContactBlock4;
                frame.HasShadow = false;
                frame.IsClippedToBounds = true;

                contactBlock.Children.Add(frame);
            }

            // The PEC address is handled like an ordinary mail row: it is shown as text and sent
            // as ActionType.Mail in ContactData.EMail.
            if (!string.IsNullOrEmpty(data.PEC))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = data.PEC;

                var nestedContactBlock5 = new StackLayout()
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                };
                nestedContactBlock5.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                nestedContactBlock5.Children.Add(lbl);

                if (App.KioskGnr == 0)
                {
                    var tgr = new TapGestureRecognizer();
                    tgr.Tapped += (object sender, EventArgs e) =>
                    {
                        this.OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter);
                    };
                    tgr.CommandParameter = new ActionLoadEventArgs()
                    {
                        TypeOfAction = ActionType.Mail,
                        ActionValue = new ContactData()
                        {
                            EMail = data.PEC,
                            TitelVorangestellt = data.TitelVorangestellt,
                            TitelNachgestellt = data.TitelNachgestellt,
                            Vorname = data.Vorname,
                            Nachname = data.Nachname
                        }
                    };
                    nestedContactBlock5.GestureRecognizers.Add(tgr);
                }


                PancakeView.PancakeView frame = new PancakeView.PancakeView();
                frame.Border = new PancakeView.Border() { Thickness = 0, Color = Color.Transparent };
                frame.CornerRadius = (10) * LayoutSettings.reduzeFaktor;
                frame.Padding = 0;
                frame.Content = nestedContactBlock5;
                frame.HasShadow = false;
                frame.IsClippedToBounds = true;

                contactBlock.Children.Add(frame);
            }

            // The label shows WebBez when it is set and the raw URL otherwise, but the tap always
            // sends data.Web itself as the ActionValue string, not a ContactData.
            if (!string.IsNullOrEmpty(data.Web))
            {
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lbl.Text = string.IsNullOrEmpty(data.WebBez) ? data.Web : data.WebBez;

                var nestedContactBlock6 = new StackLayout()
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                };
                nestedContactBlock6.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                nestedContactBlock6.Children.Add(lbl);

                if (App.KioskGnr == 0)
                {
                    var tgr = new TapGestureRecognizer();
                    tgr.Tapped += (object sender, EventArgs e) =>
                    {
                        this.OnSwitchContent(sender, (ActionLoadEventArgs)tgr.CommandParameter);
                    };
                    tgr.CommandParameter = new ActionLoadEventArgs()
                    {
                        TypeOfAction = ActionType.Web,
                        ActionValue = data.Web
                    };
                    nestedContactBlock6.GestureRecognizers.Add(tgr);
                }


                PancakeView.PancakeView frame = new PancakeView.PancakeView();
                frame.Border = new PancakeView.Border() { Thickness = 0, Color = Color.Transparent };
                frame.CornerRadius = (10) * LayoutSettings.reduzeFaktor;
                frame.Padding = 0;
                frame.Content = nestedContactBlock6;
                frame.HasShadow = false;
                frame.IsClippedToBounds = true;

                contactBlock.Children.Add(frame);
            }

            // Returning null instead of an empty layout lets callers skip the block entirely when
            // no field produced a frame.
            if (contactBlock.Children.Count > 0)
                return contactBlock;

            return null;
        }


        protected AbsoluteLayout getReminderPushSettings(bool showPush)
        {
            AbsoluteLayout retVal = new AbsoluteLayout();

            return retVal;
        }

        /// <summary>
        /// Updates only the switched-on push items that share the same normalized push date as the
        /// first switched-on item. Every other switched-on item is left as it is. Exceptions are
        /// caught and logged, so one failing item stops the loop without reaching the caller.
        /// </summary>
        private void UpdatePushes()
        {
            try
            {
                var tt = pushSwitchesList.Where(w => w.IsSwitchOn == gem2go.data.sql.itemBase.SwitchStatus.On).ToList();
                if (tt != null)
                {
                    // DateTime.MinValue marks that no reference date has been taken yet, and it is
                    // replaced by the first item's date on the first pass.
                    var inDate = DateTime.MinValue;
                    foreach (var pwItem in tt)
                    {
                        if (inDate == DateTime.MinValue)
                        {
                            inDate = GetPushDate(pwItem);
                        }
                        // The first item always matches its own reference date, so it is always
                        // updated. Later items match only if they have the same offset in days
                        // from their action date and the same hour and minute.
                        if (inDate == GetPushDate(pwItem))
                        {
                            // UpdatePush is posted to the UI thread, so the calls run after this
                            // loop returns, in the order they were queued.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                pwItem.UpdatePush();
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("failed to update pushes: " + ex.ToString());
            }
        }
        /// <summary>
        /// Normalizes a push tag into a value relative to 2000-01-01, so pushes belonging to
        /// objects with different action dates can be compared. For a PushDate later than year
        /// 2000, the result takes the local hour and minute (seconds dropped) on 2000-01-01,
        /// shifted by the day difference between the push day and the object's action day. Example:
        /// a push at 18:30 one day before the action day gives anzTage = -1, so the result is 18:30
        /// on the day before 2000-01-01.
        /// </summary>
        private DateTime GetPushDate(PushSwitch pwItem)
        {
            pushTags pt = (pushTags)pwItem.Tag;
            DateTime startTime = pt.PushDate;
            // The year check reads the stored PushDate before any local conversion. A year of 2000
            // or earlier is treated as already being in relative form and is only converted with
            // ToLocalTime.
            if (startTime.Year > 2000)
            {
                startTime = startTime.ToLocalTime();
                startTime = new DateTime(2000, 1, 1, startTime.Hour, startTime.Minute, 0, DateTimeKind.Local);

                // Despite the variable names, aktionsTermin holds the push's local calendar day
                // and pushDate holds the object's action day, so anzTage is push day minus action
                // day, negative when the push comes earlier.
                DateTime aktionsTermin = new DateTime(pt.PushDate.ToLocalTime().Year, pt.PushDate.ToLocalTime().Month, pt.PushDate.ToLocalTime().Day);
                DateTime pushDate = new DateTime(pt.ObjektAktionsDatum.ToLocalTime().Year, pt.ObjektAktionsDatum.ToLocalTime().Month, pt.ObjektAktionsDatum.ToLocalTime().Day);

                int anzTage = aktionsTermin.Subtract(pushDate).Days;
                startTime = startTime.AddDays(anzTage);
            }
            else
            {
                startTime = startTime.ToLocalTime();
            }
            return startTime;
        }

        /// <summary>
        /// Builds the text "&lt;lblReminder&gt;: &lt;label&gt; HH:mm" for day offsets of 0, -1, -2,
        /// -5 and -7. Any other offset, or an exception, gives an empty string, which callers can
        /// use to show no reminder.
        /// </summary>
        protected string GetRemindTime(pushTags pushTag)
        {
            string remindTime = "";
            try
            {
                int anzTage = Int32.MaxValue;
                DateTime startTime = pushTag.PushDate;
                // An absolute PushDate later than year 2000 is compared by calendar day with the
                // local ObjektAktionsDatum. Example: a push two days before the action day gives
                // pushDate minus aktDate = -2 days, so anzTage is -2 and the two-day label is
                // chosen.
                if (startTime.Year > 2000)
                {
                    startTime = startTime.ToLocalTime();
                    DateTime aktionsTermin = pushTag.ObjektAktionsDatum.ToLocalTime();
                    DateTime pushDate = new DateTime(startTime.Year, startTime.Month, startTime.Day);
                    DateTime aktDate = new DateTime(aktionsTermin.Year, aktionsTermin.Month, aktionsTermin.Day);
                    // Both operands are midnight values, so TotalDays is a whole number and
                    // Math.Floor only turns it into an int without changing it.
                    anzTage = (int)Math.Floor(pushDate.Subtract(aktDate).TotalDays);
                }
                else
                {
                    // A relative PushDate stores its offset as its distance from 2000-01-01 after
                    // local conversion. A local time of 07:00 one day before that reference gives
                    // -23/24 days, which Math.Floor rounds down to -1.
                    startTime = startTime.ToLocalTime();
                    anzTage = (int)Math.Floor(startTime.Subtract(new DateTime(2000, 1, 1)).TotalDays);
                }
                // Only these exact offsets have labels, so a push three days before the action, or
                // any push after it, produces no reminder text.
                switch (anzTage)
                {
                    case 0:
                        remindTime = AppResourceTexts.lblPushDateCurrent;
                        break;
                    case -1:
                        remindTime = AppResourceTexts.lblPushDateOneDay;
                        break;
                    case -2:
                        remindTime = AppResourceTexts.lblPushDateTwoDay;
                        break;
                    case -5:
                        remindTime = AppResourceTexts.lblPushDateFiveDay;
                        break;
                    case -7:
                        remindTime = AppResourceTexts.lblPushDateWeek;
                        break;
                }
                if (!string.IsNullOrEmpty(remindTime))
                {
                    // The time is taken from startTime after local conversion, so the label shows
                    // the local hour and minute of the push and not the stored value.
                    remindTime = AppResourceTexts.lblReminder + ": " + remindTime + " " + startTime.ToString("HH:mm");
                }
            }
            catch (Exception ex)
            {
                Logger.Log("could not parse PushTime: " + ex.ToString());
            }
            return remindTime;
        }
    }
}
