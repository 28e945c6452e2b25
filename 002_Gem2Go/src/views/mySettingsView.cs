/*
 * Builds a settings screen with two parts: a waste-calendar filter where a street is picked before
 * its house numbers are offered, and a block of personal-data entries used to prefill forms.
 * loadDetailData first fetches the street list synchronously on the calling thread, then builds
 * and attaches every control inside one main-thread callback. Picking a street replaces the
 * house-number list's items with that street's numbers. isInputInvalid trims an entry's or
 * editor's text, checks it against a regular expression and colours the control red or
 * transparent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static Gem2Go.LayoutSettings;
using gem2go.data;
using gem2go.data.json;

using static gem2go.data.Gem2GoHttpConnection;
using System.Text.RegularExpressions;

namespace Gem2Go.views
{
    public class mySettingsView : MasterDetailView
    {
        /// <summary>
        /// Selection views returned by ListBoxHelper.getListBox; the code later casts each to a
        /// Grid whose first child is the TextLabel showing the current choice.
        /// </summary>
        View lblMuellStrasse;
        View lblMuellHnr;

        /// <summary>
        /// Kept as fields rather than locals so members outside the main-thread callback can reach
        /// the entered values after the screen is built.
        /// </summary>
        EntryRender entryName;
        EntryRender entryStrasse;
        EntryRender entryHnr;
        EntryRender entryPlz;
        EntryRender entryOrt;
        EntryRender entryEMail;
        EntryRender entryTelefon;

        public mySettingsView(busyIndicatorView biv) : base() { }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Result blocks until the street list has arrived, so the UI callback below always
            // works with a filled list; the function is named by the enum member's string form.
            List<jsonMuellkalenderStrassen> strassenListe = connection.getDataList<jsonMuellkalenderStrassen>(
                                           Gem2GoFunktion.muellkalender_liste_strassen.ToString()).Result;

            // All views are created and attached here because Xamarin.Forms controls must be
            // touched on the main thread.
            Device.BeginInvokeOnMainThread(delegate
            {
                StackLayout contViewSettings = new StackLayout();

                TextLabel lbl;

                lbl = LayoutSettings.getLayoutLabel(LabelLayout.LabelDetailHeaderBlock);
                lbl.Text = "Müllkalenderfilter";

                contViewSettings.Children.Add(lbl);

                // The Auto column takes the width of the caption labels and the star column gives
                // the rest to the selection views.
                Grid gridLblMuell = new Grid();
                gridLblMuell.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                gridLblMuell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                lbl = LayoutSettings.getLayoutLabel(LabelLayout.LabelListHeader);
                lbl.Text = "Strasse";
                gridLblMuell.Children.Add(lbl, 0, 0);
                TorreviaColletionView collectionViewStrasse;
                // Each street becomes an entry showing bezWithFraktion with onrAsInt as its value;
                // the selection handler below uses that value to find the street object again.
                ListBoxHelper.getListBox(-1, strassenListe.Select(sl => new ListBoxHelper.ListBoxEntry
                                                               {
                                                                   Text = sl.bezWithFraktion,
                                                                   Value = sl.onrAsInt
                                                               }).ToList(),
                                         out lblMuellStrasse,
                                         out collectionViewStrasse,
                                         false,
                                         lbl.Text,
                                         lblLayout: LabelLayout.LabelFilterActionLarger);
                gridLblMuell.Children.Add(lblMuellStrasse, 1, 0);

                // The list itself goes into alRootLayout, not into the settings stack; only the
                // label view returned through lblMuellStrasse sits in the grid.
                alRootLayout.Children.Add(collectionViewStrasse);

                // This cast depends on the view built by getListBox being a Grid whose first child
                // is a TextLabel; a different structure throws InvalidCastException here.
                TextLabel lblSelectedStrasse = (TextLabel)((Grid)(lblMuellStrasse)).Children[0];
                lblSelectedStrasse.Text = "<Bitte wählen>";
                // Passing the existing label applies the list-header style to it instead of
                // creating a new label.
                LayoutSettings.getLayoutLabel(LabelLayout.LabelListHeader, lblSelectedStrasse);

                lbl = LayoutSettings.getLayoutLabel(LabelLayout.LabelListHeader);
                lbl.Text = "Hausnummer";
                gridLblMuell.Children.Add(lbl, 0, 1);
                TorreviaColletionView collectionViewHnr;
                // Starts with no items; entries appear only once a street has been chosen.
                ListBoxHelper.getListBox(-1, null,
                                         out lblMuellHnr,
                                         out collectionViewHnr,
                                         false,
                                         lbl.Text,
                                         lblLayout: LabelLayout.LabelFilterActionLarger);
                gridLblMuell.Children.Add(lblMuellHnr, 1, 1);
                alRootLayout.Children.Add(collectionViewHnr);

                TextLabel lblSelectedHnr = (TextLabel)((Grid)(lblMuellHnr)).Children[0];
                lblSelectedHnr.Text = "<Bitte wählen>";
                LayoutSettings.getLayoutLabel(LabelLayout.LabelListHeader, lblSelectedHnr);

                // Event Handler
                collectionViewStrasse.SelectionChanged += delegate (object lv, SelectionChangedEventArgs e)
                {
                    // The street is matched on onrAsInt and the first match wins, so two streets
                    // sharing a number would always resolve to the earlier one.
                    jsonMuellkalenderStrassen lvSelItem = strassenListe.Where(x => x.onrAsInt == (int)((ListBoxHelper.ListBoxEntry)((CollectionView)lv).SelectedItem).Value)
                                                                       .FirstOrDefault();
                    // Assigning a new list replaces any numbers from a previously chosen street; a
                    // street with three hnrs yields three entries, each showing bez with onrAsInt
                    // as value.
                    collectionViewHnr.ItemsSource = lvSelItem.hnrs.Select(hnl => new ListBoxHelper.ListBoxEntry
                    {
                        Text = hnl.bez,
                        Value = hnl.onrAsInt,
                    }).ToList();
                };


                // Added only after both lists and the handler are set up, so the grid is complete
                // when it enters the stack.
                contViewSettings.Children.Add(gridLblMuell);


                // Line
                contViewSettings.Children.Add(LayoutSettings.getLayoutLine());

                // Daten zur Vorbefüllung von Formularen
                lbl = LayoutSettings.getLayoutLabel(LabelLayout.LabelDetailHeaderBlock);
                lbl.Text = "Daten zur Vorbefüllung von Formularen";

                contViewSettings.Children.Add(lbl);

                // Each entry gets a placeholder hint and an explicit black text colour.
                entryName = new EntryRender { Placeholder = "Ihr Name" };
                entryName.TextColor = Color.Black;
                entryStrasse = new EntryRender { Placeholder = "Musterstrasse" };
                entryStrasse.TextColor = Color.Black;
                entryHnr = new EntryRender { Placeholder = "1a" };
                entryHnr.TextColor = Color.Black;
                entryPlz = new EntryRender { Placeholder = "1234" };
                entryPlz.TextColor = Color.Black;
                entryOrt = new EntryRender { Placeholder = "Musterhausen" };
                entryOrt.TextColor = Color.Black;
                entryTelefon = new EntryRender { Placeholder = "+43 1234 56789-0" };
                entryTelefon.TextColor = Color.Black;
                entryEMail = new EntryRender { Placeholder = "muster@beispiel.example" };
                entryEMail.TextColor = Color.Black;

                lbl = LayoutSettings.getLayoutLabel(LabelLayout.LabelFormInputLabel);
                lbl.Text = AppResourceTexts.frmName;

                contViewSettings.Children.Add(lbl);
                contViewSettings.Children.Add(entryName);

                lbl = LayoutSettings.getLayoutLabel(LabelLayout.LabelFormInputLabel);
                lbl.Text = AppResourceTexts.frmAnschrift;

                contViewSettings.Children.Add(lbl);

                Grid gridLblStrasse = new Grid();
                // Because the first column is Auto, the street entry's width follows its content
                // and the house-number entry takes the remaining space.
                gridLblStrasse.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });                       // Strasse           0      
                gridLblStrasse.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });  // Hnr             1 

                gridLblStrasse.Children.Add(entryStrasse, 0, 0);
                gridLblStrasse.Children.Add(entryHnr, 1, 0);

                contViewSettings.Children.Add(gridLblStrasse);

                Grid gridLblPlz = new Grid();
                gridLblPlz.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });                       // PLZ           0      
                gridLblPlz.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });  // Ort             1 

                gridLblPlz.Children.Add(entryPlz, 0, 0);
                gridLblPlz.Children.Add(entryOrt, 1, 0);

                contViewSettings.Children.Add(gridLblPlz);


                lbl = LayoutSettings.getLayoutLabel(LabelLayout.LabelFormInputLabel);
                lbl.Text = AppResourceTexts.frmEMail;

                contViewSettings.Children.Add(lbl);
                contViewSettings.Children.Add(entryEMail);

                lbl = LayoutSettings.getLayoutLabel(LabelLayout.LabelFormInputLabel);
                lbl.Text = AppResourceTexts.frmTelefon;

                contViewSettings.Children.Add(lbl);
                contViewSettings.Children.Add(entryTelefon);

                // Hands the finished stack to the base class as a FormInput container; until this
                // call none of the controls built above appear in the page.
                addContainer(ContainerType.FormInput, contViewSettings, true, true);

            });  // END Device
        }

        /// <summary>
        /// Returns true when the input is invalid, with the trimmed text in Value. Value stays null
        /// if the control is neither an EditorRender nor an EntryRender, or its text is empty.
        /// Example: text " 1234 " with pattern ^\d{4}$ trims to "1234", matches, turns transparent
        /// and returns false.
        /// </summary>
        private bool isInputInvalid(InputView input, string validationExpression, out string Value)
        {
            Value = null;

            if (input is EditorRender && !String.IsNullOrEmpty(((EditorRender)input).Text))
            {
                Value = ((EditorRender)input).Text.Trim();
            }
            if (input is EntryRender && !String.IsNullOrEmpty(((EntryRender)input).Text))
            {
                Value = ((EntryRender)input).Text.Trim();
            }

            // The null/empty check comes first so Regex.IsMatch is never called with null;
            // whitespace-only text trims to an empty string and fails here. Without anchors the
            // pattern may match anywhere in the text.
            if (String.IsNullOrEmpty(Value) || !Regex.IsMatch(Value, validationExpression))
            {
                // Red marks the failing control; the else branch resets it to transparent so a
                // corrected field loses the mark on the next check.
                input.BackgroundColor = Color.Red;
                return true;
            }
            else
            {
                input.BackgroundColor = Color.Transparent;
                return false;
            }
        }

    }
}
