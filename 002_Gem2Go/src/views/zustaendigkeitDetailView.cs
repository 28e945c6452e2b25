/*
 * Builds the detail page for one entry fetched from the server and lets the user move from it to
 * linked records, files and web pages. loadDetailData runs the request, turns the single returned
 * JSON record into itemData and then, on the UI thread, adds the file action, the header, an
 * optional HTML text block and up to four lists in a fixed order (funding items, staff, further
 * objects, form groups). Taps on list rows go through DoSwitchContent, or straight to
 * OnSwitchContent for web links and files. getListItemTemplate supplies the alternating row layout
 * shared by the funding and object lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Gem2Go.Contracts;

using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using Sharpnado.Shadows;

using Syncfusion.SfImageEditor.XForms;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace Gem2Go.views
{
    public class zustaendigkeitDetailView : MasterDetailView
    {
        /// <summary>
        /// Set only inside the main-thread callback of loadDetailData, so it stays null until a
        /// load has returned exactly one record.
        /// </summary>
        zustaendigkeitItem itemData { get; set; }
        public zustaendigkeitDetailView()
        {
        }

        /// <summary>
        /// Always reports that this page can be shared.
        /// </summary>
        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Only acts when e is an ItemTappedEventArgs; any other argument type is ignored. The
        /// tapped item is passed on as the source record together with the requested server
        /// function and the current tile position from _loaderData.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt)
        {
            // The SelectionChanged handlers below wrap the selected item in an ItemTappedEventArgs
            // just so that this check passes.
            if (e is ItemTappedEventArgs)
            {
                OnSwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                                                   TargetFunktion = fnkt,
                                                                   KachelPosition = _loaderData.KachelPosition,
                                                                   SourceItemData = (itemBase)((ItemTappedEventArgs)e).Item });
            }
        }

        /// <summary>
        /// The request is blocked on with .Result, so this runs synchronously on the calling
        /// thread; only the UI work is moved to the main thread.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            List<jsonZustaendigkeitListItem> zustaendigkeitlist = connection.getDataList<jsonZustaendigkeitListItem>(data.Funktion.ToString(),
                                                                                                               new KeyValuePair<string, string>("detailonr",
                                                                                                                                                data.DetailOnr.ToString()),
                                                                                                               new KeyValuePair<string, string>("onrgnr",
                                                                                                                                                data.DetailOnrGnr.ToString())).Result;
            // A null result, an empty list or more than one record leaves the page without
            // content; only exactly one record is rendered.
            if (zustaendigkeitlist != null && zustaendigkeitlist.Count == 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Tracks whether any section has been added yet, so a separator line goes
                    // between sections but never before the first one. Example: with text and
                    // staff present, the text block gets no line and the staff list gets one above
                    // it.
                    bool first = false;
                    itemData = new zustaendigkeitItem();
                    itemData.loadFromJson(connection.Gnr, false, zustaendigkeitlist[0]);

                    // The file action has to be added before LoadStartElements, because that
                    // call's fourth argument depends on hasActionBarItems().
                    if (!string.IsNullOrEmpty(itemData.Datei))
                    {
                        addActionBarItem(ActionType.File, new FileData { FileUrl = itemData.Datei, FileSize = itemData.DateiSize, FileBez = itemData.DateiBez, FileExtension = itemData.DateiExtension }, AppResourceTexts.lblFile, null, null, false);
                    }

                    LoadStartElements(itemData.Image, itemData.Title, null, !hasActionBarItems(), false);
                    addActionsGrid(false);

                    if (!string.IsNullOrEmpty(itemData.Text))
                    {
                        if (first)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        first = true;

                        // The HTML in itemData.Text is shown full width as the page body.
                        WebViewRender richText = new WebViewRender(false, false, true);
                        richText.HtmlBodyContent = itemData.Text;
                        addContainer(ContainerType.FullWidth, richText);
                    }

                    if (itemData.Foerderungen != null && itemData.Foerderungen.Count > 0)
                    {
                        if (first)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        first = true;

                        // A section with no entries (null or count 0) is skipped entirely, header
                        // included.
                        TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblHeader.Text = AppResourceTexts.lblFoerderungen;

                        TorreviaColletionView lvPersons = new TorreviaColletionView();
                        lvPersons.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                        lvPersons.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
                        // Setting SelectedItem back to null at the end fires SelectionChanged
                        // again; the null check makes that second call a no-op and lets the same
                        // row be tapped again later.
                        lvPersons.SelectionChanged += (sender, e) =>
                        {
                            if (lvPersons.SelectedItem != null)
                            {
                                ItemTappedEventArgs args = new ItemTappedEventArgs(lvPersons.SelectedItem, lvPersons.SelectedItem, 0);
                                DoSwitchContent(sender, args, Gem2GoHttpConnection.Gem2GoFunktion.loadObjekt);
                                lvPersons.SelectedItem = null;
                            }
                        };
                        AlternateColorDataTemplateSelector alternateColorTemplateSelector = new AlternateColorDataTemplateSelector();
                        alternateColorTemplateSelector.EvenTemplate = getListItemTemplate(true);
                        alternateColorTemplateSelector.OddTemplate = getListItemTemplate(false);
                        lvPersons.ItemTemplate = alternateColorTemplateSelector;
                        lvPersons.ItemsSource = new ObservableCollection<itemBase>(itemData.Foerderungen);
                        // The list is sized to show every row without scrolling: a fixed 10 *
                        // reduzeFaktor margin plus one list-item height per entry, so 3 entries
                        // give 10 * reduzeFaktor + 3 item heights.
                        lvPersons.HeightRequest = 10 * LayoutSettings.reduzeFaktor + (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * itemData.Foerderungen.Count);
                        addContainer(ContainerType.ListOnDetail, lvPersons, lblHeader);
                    }

                    if (itemData.Personen != null && itemData.Personen.Count > 0)
                    {
                        if (first)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        first = true;

                        TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblHeader.Text = AppResourceTexts.lblMitarbeiter;

                        // Unlike the other lists this is a list view with a fixed row height,
                        // scrolling turned off and a tap event in place of a selection event.
                        TorreviaListView lvPersons = new TorreviaListView(false);
                        lvPersons.CanScroll = false;
                        lvPersons.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                        lvPersons.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
                        // Taps lead to the person loader rather than the object loader used by the
                        // other lists.
                        lvPersons.ItemTapped += (sender, e) =>
                        {
                            DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.loadPerson);
                            lvPersons.SelectedItem = null;
                        };
                        lvPersons.RowHeight = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem));
                        AlternateColorDataTemplateSelector alternateColorTemplateSelector = new AlternateColorDataTemplateSelector();
                        // The third template argument is false only when the app runs as
                        // FensaRen.
                        alternateColorTemplateSelector.EvenTemplate = getPersonItemTemplateItem(true, false, (App.ApplicationRunAs != App.AppRunAs.FensaRen));
                        alternateColorTemplateSelector.OddTemplate = getPersonItemTemplateItem(false, false, (App.ApplicationRunAs != App.AppRunAs.FensaRen));
                        lvPersons.ItemTemplate = alternateColorTemplateSelector;
                        lvPersons.ItemsSource = new ObservableCollection<itemBase>(itemData.Personen);
                        // Same full-height sizing as the funding list, with one row per person.
                        lvPersons.HeightRequest = 10 * LayoutSettings.reduzeFaktor + (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * itemData.Personen.Count);
                        addContainer(ContainerType.ListOnDetail, lvPersons, lblHeader);
                    }

                    if (itemData.Objekts != null && itemData.Objekts.Count > 0)
                    {
                        if (first)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        first = true;

                        TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblHeader.Text = AppResourceTexts.lblWeitereInformationen;

                        TorreviaColletionView lvPersons = new TorreviaColletionView(true);
                        lvPersons.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                        lvPersons.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
                        lvPersons.SelectionChanged += (sender, e) =>
                        {
                            if (lvPersons.SelectedItem != null)
                            {
                                ItemTappedEventArgs args = new ItemTappedEventArgs(lvPersons.SelectedItem, lvPersons.SelectedItem, 0);

                                // Items in this list are cast to zustaendigkeitObjectItem;
                                // ObjektTyp decides where a tap leads.
                                string objectValue = ((zustaendigkeitObjectItem)args.Item).ObjektTyp;
                                // A null or empty ObjektTyp does nothing except clear the
                                // selection.
                                if (!string.IsNullOrEmpty(objectValue))
                                {
                                    // Values starting with "http" are opened as web links through
                                    // the action path; anything else is treated as an object to
                                    // load.
                                    if (objectValue.StartsWith("http"))
                                    {
                                        OnSwitchContent(this, new ActionLoadEventArgs { TypeOfAction = ActionType.Web, ActionValue = objectValue });
                                    }
                                    else
                                    {
                                        DoSwitchContent(sender, args, Gem2GoHttpConnection.Gem2GoFunktion.loadObjekt);
                                    }
                                }

                                lvPersons.SelectedItem = null;
                            }
                        };
                        AlternateColorDataTemplateSelector alternateColorTemplateSelector = new AlternateColorDataTemplateSelector();
                        alternateColorTemplateSelector.EvenTemplate = getListItemTemplate(true);
                        alternateColorTemplateSelector.OddTemplate = getListItemTemplate(false);
                        lvPersons.ItemTemplate = alternateColorTemplateSelector;
                        lvPersons.ItemsSource = new ObservableCollection<itemBase>(itemData.Objekts);
                        // Same full-height sizing as the other lists, with one row per object.
                        lvPersons.HeightRequest = 10 * LayoutSettings.reduzeFaktor + (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * itemData.Objekts.Count);
                        addContainer(ContainerType.ListOnDetail, lvPersons, lblHeader);
                    }

                    if (itemData.Formulare != null && itemData.Formulare.Count > 0)
                    {
                        if (first)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        first = true;

                        TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblHeader.Text = AppResourceTexts.lblFormulare;
                        // The section header is added once, even if no group below has any forms
                        // to show.
                        addContainer(ContainerType.Content, lblHeader);

                        foreach (formularItem formconf in itemData.Formulare)
                        {
                            // Groups with a null form list are skipped, without their own header.
                            if (formconf.formulare != null)
                            {
                                TextLabel lblFormConfHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                lblFormConfHeader.Text = formconf.Bezeichnung;

                                StackLayout container = new StackLayout();
                                foreach (formularItem form in formconf.formulare)
                                {
                                    TextLabel lblForm = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                                    lblForm.Text = form.Bezeichnung;
                                    lblForm.LineBreakMode = LineBreakMode.WordWrap;

                                    TapGestureRecognizer tapGestureRecognizerFormDet = new TapGestureRecognizer();
                                    // The form is stored as the command parameter so the shared
                                    // handler reads it back from TappedEventArgs.Parameter instead
                                    // of capturing the loop variable.
                                    tapGestureRecognizerFormDet.CommandParameter = form;
                                    tapGestureRecognizerFormDet.Tapped += (sender, e) =>
                                    {
                                        if (((TappedEventArgs)e).Parameter is formularItem)
                                        {
                                            string url = ((formularItem)((TappedEventArgs)e).Parameter).Url;
                                            // A null URL makes the tap do nothing.
                                            if (url != null)
                                            {
                                                // The match ignores case because the URL is lowered
                                                // first; matching links open as a file with the
                                                // form's name, size and extension, and all others
                                                // open as a web page.
                                                if (url.ToLower().Contains("getdocument.ashx"))
                                                {
                                                    OnSwitchContent(this, new ActionLoadEventArgs { TypeOfAction = ActionType.File, ActionValue = new FileData
                                                        {
                                                            FileBez = ((formularItem)((TappedEventArgs)e).Parameter).Bezeichnung,
                                                            FileUrl = url,
                                                            FileSize = ((formularItem)((TappedEventArgs)e).Parameter).Dateisize,
                                                            FileExtension = ((formularItem)((TappedEventArgs)e).Parameter).Dateiextension
                                                        }
                                                    });
                                                }
                                                else
                                                {
                                                    OnSwitchContent(this, new ActionLoadEventArgs { TypeOfAction = ActionType.Web, ActionValue = url });
                                                }
                                            }
                                        }
                                    };
                                    lblForm.GestureRecognizers.Add(tapGestureRecognizerFormDet);

                                    container.Children.Add(lblForm);
                                }
                                // Each group becomes its own block: the group name as header and
                                // one tappable label per form inside a StackLayout.
                                addContainer(ContainerType.ListOnDetail, container, lblFormConfHeader);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Returns a template that builds a new row per item; even selects which theme background
        /// color the row is bound to, so the even and odd templates differ only in that color.
        /// </summary>
        protected DataTemplate getListItemTemplate(bool even)
        {
            return new DataTemplate(() =>
            {

                Grid res = new Grid()
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0,
                                            LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
                };
                // The background is bound to the theme rather than set once, so a change of theme
                // colors also recolors rows already shown.
                res.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                res.ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } };
                // The single row gets the same list-item height used when sizing the lists above,
                // so the computed HeightRequest matches the rows actually drawn.
                res.RowDefinitions = new RowDefinitionCollection() { new RowDefinition { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) } };

                StackLayout stk = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                TextLabel lblName = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                lblName.LineBreakMode = LineBreakMode.WordWrap;
                // Every row shows the item's Bezeichnung property, so items in these lists need a
                // property of that name.
                lblName.SetBinding(TextLabel.TextProperty, "Bezeichnung");
                stk.Children.Add(lblName);

                res.Children.Add(stk, 0, 0);

                // AddArrowToList is called after the content has been placed in the grid.
                AddArrowToList(res);

                return res;
            });
        }
    }

}
