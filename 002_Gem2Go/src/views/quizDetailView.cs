/*
 * Shows a quiz as a sequence of questions and lets the user advance only when the current one is
 * answered correctly. loadDetailData fetches the quiz, builds the header, the intro text, a Weiter
 * button and the question area slFragen, and shows the question at index. CreateFrage fills
 * slFragen for one question and replaces the shared fields typId, answers, entries and checkboxes.
 * The button's click handler reads those fields to check the answer. After the last question
 * App.solvingQuiz is cleared and the view switches to the Schnitzeljagd page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using gem2go.data;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class quizDetailView : MasterDetailView
    {
        /// <summary>
        /// Question type compared against frageItem.Typ: it is laid out as text with input boxes
        /// for blanks, and the Weiter handler checks it by comparing the entry texts.
        /// </summary>
        private const int quizTypContent = 6952;
        /// <summary>
        /// Question type whose switches exclude each other: any status change of one switch sets
        /// all the others to off.
        /// </summary>
        private const int quizTypCheckAntwort = 6950;

        /// <summary>
        /// Holds the controls of the current question; CreateFrage clears and refills it for each
        /// question, while loadDetailData adds it to the page once.
        /// </summary>
        StackLayout slFragen = new StackLayout();
        WebViewRender wvrfrage;
        /// <summary>
        /// Zero-based position in itemData.Fragen of the question on screen; only the Weiter
        /// handler changes it, and only after a correct answer.
        /// </summary>
        public int index;
        /// <summary>
        /// Expected texts of the blanks of the current question, in the same order as entries.
        /// </summary>
        List<string> answers;
        List<EntryRender> entries;
        List<PushSwitch> checkboxes;
        /// <summary>
        /// Typ of the question on screen, set by CreateFrage and read by the Weiter handler to
        /// choose how the answer is checked.
        /// </summary>
        int typId;

        public quizDetailView()
        {
            // Marks a quiz as in progress app-wide; it is reset only when the last question is
            // answered correctly.
            App.solvingQuiz = true;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // The start parameters are used again in the final step, where SenderOnr, RedirectOnr
            // and onrgnr select the page to open after the quiz.
            var startParam = (App.AppStartParameter)data.SourceItem;
            string instanceId = startParam.InstanceId;

            // Blocks on Result until the request finishes; the quiz is selected by the detail onr
            // and its onrgnr.
            var quiz = connection.getDataList<gem2go.data.json.jsonQuiz>(data.Funktion.ToString(),
                                                                    new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                                                                    new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            // Only a response with exactly one quiz builds the view; null or any other count
            // leaves the page without quiz content.
            if (quiz != null && quiz.Count == 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    quizItem itemData = new quizItem();
                    itemData.loadFromJson(connection.Gnr, false, quiz[0]);
                    bool first = false;

                    // Header built from the quiz photo and title; the last argument is true when
                    // the view has no action bar items.
                    LoadStartElements(itemData.Foto, itemData.Title, null, !hasActionBarItems());

                    if (!String.IsNullOrEmpty(itemData.Text))
                    {
                        if (first)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        first = true;
                        // The quiz's intro text is rendered as HTML across the full width.
                        WebViewRender wvrTextContent = new WebViewRender(false, false, true);
                        wvrTextContent.HtmlBodyContent = itemData.Text;
                        addContainer(ContainerType.FullWidth, wvrTextContent);
                    }
                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                    // Guards against an index past the last question; a quiz with no questions
                    // leaves the question area empty.
                    if (itemData.Fragen.Count > index)
                    {
                        CreateFrage(itemData.Fragen[index]);
                    }
                    Button btnWeiter = LayoutSettings.getLayoutButton();
                    btnWeiter.Text = AppResourceTexts.lblWeiter;
                    // Checks the current question against the fields CreateFrage set last, then
                    // shows the next question, finishes the quiz, or shows an error.
                    btnWeiter.Clicked += async (sender, e) =>
                    {
                        bool antwortCorrect = true;
                        // Fill-in answers are compared entry by entry with the answer at the same
                        // position, trimmed and lower-cased, so " Sonne" matches "sonne". A
                        // content question with no entries falls through to the switch branch,
                        // where the list is empty, so the answer counts as correct.
                        if (typId == quizTypContent && entries.Any())
                        {
                            for (int i = 0; i < entries.Count; i++)
                            {
                                // A null text counts as wrong. Wrong boxes turn red and right ones
                                // are reset to transparent, so marks from an earlier try
                                // disappear.
                                if (entries[i].Text == null || !entries[i].Text.Trim().ToLower().Equals(answers[i].Trim().ToLower()))
                                {
                                    antwortCorrect = false;
                                    entries[i].BackgroundColor = Color.Red;
                                }
                                else
                                {
                                    entries[i].BackgroundColor = Color.Transparent;
                                }
                            }
                        }
                        else if (checkboxes.Any())
                        {
                            foreach (PushSwitch cb in checkboxes)
                            {
                                // Each switch's state must match its Value, the answer's Correct
                                // flag. A switch that is on for an incorrect answer, or off for a
                                // correct one, fails the whole question.
                                if ((cb.IsSwitchOn == itemBase.SwitchStatus.an && !(bool)cb.Value) || (cb.IsSwitchOn == itemBase.SwitchStatus.aus && (bool)cb.Value))
                                {
                                    antwortCorrect = false;
                                }
                            }
                        }

                        if (antwortCorrect)
                        {
                            // Advance only on success; a wrong answer keeps index so the same
                            // question can be tried again.
                            index++;
                            if (itemData.Fragen.Count > index)
                            {
                                CreateFrage(itemData.Fragen[index]);
                            }
                            else
                            {
                                // Last question solved: clear the in-progress flag and open the
                                // Schnitzeljagd page for RedirectOnr, passing the sender's onr.
                                App.solvingQuiz = false;
                                //schnitzeljagd abschliessen
                                OnSwitchContent(sender, new LoadContentEventArgs()
                                {
                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.getSchnitzeljagdPage,
                                    SenderOnr = startParam.SenderOnr,
                                    Schnitzeljagd = true,
                                    SourceItemData = new poiItem()
                                    {
                                        onr = startParam.RedirectOnr.ToString(),
                                        onrgnr = startParam.onrgnr
                                    }
                                });
                            }
                        }
                        else
                        {
                            // Wrong answer: show an error dialog with only an Ok button; the
                            // inputs stay as they are for another try.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblQuizError, App.MessageBoxButtons.Ok, null);
                            });
                        }
                    };
                    addContainer(ContainerType.FormInput, btnWeiter);
                    // The question area is added once here; later calls to CreateFrage only
                    // replace its children.
                    addContainer(ContainerType.FullWidth, slFragen);
                });
            }
        }

        /// <summary>
        /// Builds the controls for one question in slFragen and resets typId, answers, entries and
        /// checkboxes for it; a null item only clears the area.
        /// </summary>
        private void CreateFrage(quizFrageItem frageItem)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Old controls are removed first, so each call leaves exactly one question on
                // screen.
                slFragen.Children.Clear();
                slFragen.ForceLayout();
                if (frageItem != null)
                {
                    typId = frageItem.Typ;

                    //Fragentext
                    string txt = $"<h3>{frageItem.Bez}</h3>";
                    // The question text is appended as a paragraph, and text that already starts
                    // with <p> is used as is so no paragraph is nested. For example, Text "Wo?"
                    // becomes "<h3>Bez</h3><p>Wo?</p>".
                    if (!String.IsNullOrEmpty(frageItem.Text))
                    {
                        if (frageItem.Text.StartsWith("<p>"))
                        {
                            txt += frageItem.Text;
                        }
                        else
                        {
                            txt += "<p>" + frageItem.Text + "</p>";
                        }
                    }
                    wvrfrage = new WebViewRender(false, false, true);
                    wvrfrage.HtmlBodyContent = txt;
                    slFragen.Children.Add(wvrfrage);
                    StackLayout stl = new StackLayout()
                    {
                        Spacing = 0,
                        Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                                          0,
                                                          LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                                          0)
                    };
                    // A separator line, indented by the content spacing, goes below the question
                    // text.
                    stl.Children.Add(LayoutSettings.getLayoutLine());
                    slFragen.Children.Add(stl);

                    entries = new List<EntryRender>();
                    checkboxes = new List<PushSwitch>();
                    List<string> allAnswers = new List<string>();

                    // Each answer item gets its own block: a switch row for choice types, or
                    // wrapped words with input boxes for the fill-in type.
                    foreach (quizAntwortItem antwort in frageItem.Antworten)
                    {
                        string antworttext = "";
                        antworttext = antwort.Antwort;

                        // The list is rebuilt for each answer item for that item's layout; the
                        // blanks of all items are collected in allAnswers, which becomes answers
                        // after the loop, so the check on "Weiter" compares all entries by index.
                        answers = new List<string>();
                        //Write down the strings between "@{" and "}"
                        System.Text.RegularExpressions.Regex expression = new System.Text.RegularExpressions.Regex("@{(.*?)}",
                                                              System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        System.Text.RegularExpressions.MatchCollection matches = expression.Matches(antworttext);
                        // Matches are handled from last to first, so removing one match's text
                        // does not shift the indexes of earlier matches, and Insert(0) restores
                        // reading order. Only group 1 is removed, so "Die @{Sonne} scheint" yields
                        // answers ["Sonne"] and the text "Die @{} scheint", keeping @{} as a
                        // marker for the split below.
                        for (int i = matches.Count - 1; i >= 0; i--)
                        {
                            answers.Insert(0, matches[i].Groups[1].Value);
                            antworttext = antworttext.Remove(matches[i].Groups[1].Index, matches[i].Groups[1].Length);
                        }
                        allAnswers.AddRange(answers);

                        // Any type other than quizTypContent is shown as switches, one per answer
                        // item.
                        if (frageItem.Typ != quizTypContent)
                        {
                            StackLayout slChecboxAntwort = new StackLayout()
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 0,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                                              0,
                                                              LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                                              0)
                            };

                            // The switch's Value carries the answer's Correct flag, which the
                            // Weiter handler compares with the switch state.
                            PushSwitch cbAntwort = new PushSwitch()
                            {
                                Value = antwort.Correct,
                                VerticalOptions = LayoutOptions.CenterAndExpand
                            };
                            checkboxes.Add(cbAntwort);
                            if (frageItem.Typ == quizTypCheckAntwort)
                            {
                                // Any status change of this switch sets every other switch of the
                                // question to off, so at most one stays on for this type.
                                cbAntwort.OnSwitchStatusChanged += (s, e) =>
                            {
                                foreach (PushSwitch item in checkboxes)
                                {
                                    if (item != (PushSwitch)s)
                                    {
                                        item.IsSwitchOn = itemBase.SwitchStatus.aus;
                                    }
                                }
                            };
                            }
                            slChecboxAntwort.Children.Add(cbAntwort);

                            StackLayout slAntwortText = new StackLayout()
                            {
                                Spacing = 0,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                            };

                            WebViewRender antwortLabel = new WebViewRender(false, false, true)
                            {
                                AllowLinkKlick = true,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                antwortLabel.NoWebViewResize = true;
                                antwortLabel.NoBounces = true;
                            }
                            // Handles links in the answer HTML. Addresses starting with http that
                            // point at the image handlers open the full-screen photo view and
                            // return true. Any other address returns true unless it is
                            // about:blank.
                            antwortLabel.OnNavigateTo += (s, u) =>
                            {
                                string abs = u.ToString();
                                if (abs.StartsWith("http"))
                                {
                                    if (abs.ToLower().Contains("getimage.ashx") || abs.ToLower().Contains("getremoteimage.ashx"))
                                    {
                                        OnSwitchContent(this, new LoadContentEventArgs()
                                        {
                                            Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView,
                                            SourceItemData = new fotogalerieItem() { Foto = abs }
                                        });
                                        return true;
                                    }
                                }
                                return abs != "about:blank";
                            };
                            antwortLabel.HtmlBodyContent = antworttext;
                            slAntwortText.Children.Add(antwortLabel);
                            slChecboxAntwort.Children.Add(slAntwortText);
                            slFragen.Children.Add(slChecboxAntwort);
                            slAntwortText.ForceLayout();
                            slChecboxAntwort.ForceLayout();
                        }
                        else
                        {
                            //Wortfrage

                            //Aufteilen nach wörtern
                            //nach leerzeichen aufteilen
                            //Wörter aneinanderhängen bis zum screenend
                            if (answers.Any())
                            {
                                // Splitting on the @{} markers gives one piece more than there are
                                // blanks, for example ["Die ", " scheint"]. The box for answers[i]
                                // follows piece i, so the last piece gets no box.
                                string[] sentences = antworttext.Split(new[] { "@{}" }, StringSplitOptions.None);

                                StackLayout slWortAntwortreihe = new StackLayout()
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    Spacing = 0,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                                                  0,
                                                                  LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                                                  0)
                                };

                                // The row width limit is the container width minus the row's left
                                // and right padding; words and boxes are packed into a row until
                                // the next one would reach it.
                                double availableSpace = LayoutSettings.appContainerWidth - slWortAntwortreihe.Padding.Left - slWortAntwortreihe.Padding.Right;
                                int currWidth = 0;

                                for (int isentence = 0; isentence < sentences.Length; isentence++)
                                {
                                    // Each piece is split on single spaces, and each word becomes
                                    // its own label sized to its measured width.
                                    foreach (string word in sentences[isentence].Trim().Split(' '))
                                    {
                                        string w = word;
                                        if (Device.RuntimePlatform == Device.iOS)
                                        {//ios width + letterspace
                                            w += " ";
                                        }
                                        TextLabel lblItem = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                                        lblItem.Text = w;
                                        var wordWidth = App.CalculateTextWidth(w, lblItem.CustomFontSize, null);
                                        lblItem.VerticalOptions = LayoutOptions.CenterAndExpand;
                                        lblItem.HorizontalTextAlignment = TextAlignment.Center;

                                        // A word fits if the sum stays below the limit. Otherwise
                                        // the full row goes into slFragen and a new row starts
                                        // with this word. For example, a limit of 300 with 280
                                        // used and a 40-wide word gives a new row with 40 used.
                                        if (currWidth + wordWidth < availableSpace)
                                        {
                                            lblItem.MinimumWidthRequest = lblItem.WidthRequest = wordWidth;
                                            slWortAntwortreihe.Children.Add(lblItem);
                                            currWidth = currWidth + wordWidth;
                                        }
                                        else
                                        {
                                            currWidth = 0;
                                            slFragen.Children.Add(slWortAntwortreihe);
                                            slWortAntwortreihe = new StackLayout()
                                            {
                                                Orientation = StackOrientation.Horizontal,
                                                Spacing = 0,
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                                                              0,
                                                                              LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                                                              0)
                                            };
                                            lblItem.MinimumWidthRequest = lblItem.WidthRequest = wordWidth;
                                            slWortAntwortreihe.Children.Add(lblItem);
                                            currWidth = currWidth + wordWidth;
                                        }
                                    }
                                    if (answers.Count > isentence)
                                    {
                                        EntryRender eAnswer = new EntryRender();
                                        eAnswer.TextColor = Color.Black;
                                        // The box is sized to the expected answer's text width
                                        // plus 10, so its width follows the length of the
                                        // solution.
                                        var antworttextBreite = App.CalculateTextWidth(answers[isentence], eAnswer.FontSize, null) + 10;

                                        // Entries are added in the order of the blanks, which
                                        // keeps them aligned by index with the answers collected
                                        // for the check.
                                        entries.Add(eAnswer);
                                        eAnswer.WidthRequest = eAnswer.MinimumWidthRequest = antworttextBreite;
                                        eAnswer.HorizontalTextAlignment = TextAlignment.Center;

                                        // Boxes wrap by the same rule as words: a row that is full
                                        // is flushed, and a new row starts with the box.
                                        if (currWidth + antworttextBreite < availableSpace)
                                        {
                                            slWortAntwortreihe.Children.Add(eAnswer);
                                            currWidth = currWidth + antworttextBreite;
                                        }
                                        else
                                        {
                                            currWidth = 0;
                                            slFragen.Children.Add(slWortAntwortreihe);
                                            slWortAntwortreihe = new StackLayout()
                                            {
                                                Orientation = StackOrientation.Horizontal,
                                                Spacing = 0,
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                                                              0,
                                                                              LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                                                              0)
                                            };
                                            slWortAntwortreihe.Children.Add(eAnswer);
                                            currWidth = currWidth + antworttextBreite;
                                        }
                                    }
                                }
                                // The last, partly filled row is added after all pieces.
                                slFragen.Children.Add(slWortAntwortreihe);
                            }
                        }
                    }
                    answers = allAnswers;
                }
                slFragen.ForceLayout();
            });
        }
    }
}
