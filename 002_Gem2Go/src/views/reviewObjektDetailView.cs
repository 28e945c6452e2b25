/*
 * Shows the reviews of a route or point of interest and lets this device post and delete its own
 * review. The constructor turns HTTP caching off and the back button restores it from the stored
 * setting; the input form and delete icons can only appear while caching is off. loadDetailData
 * fetches the reviews on the calling thread, turns them into ratingItem objects in the shared
 * ratings list, then builds the form and the review list on the main thread, rendering each entry
 * through AddRating. Posting and deleting both go through connection.setRating and then update
 * ratings, the review list and the form's visibility together.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Syncfusion.SfRating.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views {
    public class reviewObjektDetailView : MasterDetailView {
        private busyIndicatorView biv;
        private EditorRender editorRatingText;
        /// <summary>
        /// Input form with stars, text editor and send button; shown only while caching is off and
        /// this device's newest review is absent or not locked.
        /// </summary>
        private StackLayout slForm;
        /// <summary>
        /// Reviews as loaded plus any posted from this view. Posting and deleting both edit it, and
        /// the own-review lookup reads it, so it has to stay in step with the blocks in slReviews.
        /// </summary>
        private List<ratingItem> ratings;
        /// <summary>
        /// Holds one block per review. It is created in loadDetailData before any AddRating call,
        /// and AddRating inserts or appends into it.
        /// </summary>
        private StackLayout slReviews;

        public reviewObjektDetailView (busyIndicatorView biv) : base () {
            // Caching stays off while this view is open. The form and delete icons test this flag,
            // so they depend on this line.
            HttpRequest.EnableCaching = false;
            this.biv = biv;
        }

        public override bool OnBackButtonPressed () {
            // Restores the caching flag from the global (0) PreloadCacheAll setting, defaulting to
            // true, before leaving the view.
            HttpRequest.EnableCaching = SqlDatabase.getSetting<bool> (0, userSetting.SettingType.PreloadCacheAll, true);
            return base.OnBackButtonPressed ();
        }

        protected override void loadDetailData (Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data) {
            if (data != null && data.SourceItem != null) {
                // Blocks on .Result until the server answers; the endpoint depends on whether the
                // source is a route. The device id is sent URL-escaped, and later matches against
                // deviceId compare with that same escaped form.
                List<jsonRating> reviewRatings = connection.getDataList<jsonRating> ( data.SourceItem is routeItem ? "getroutereview" : "getpoireview", new KeyValuePair<string, string> ("deviceId", Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId)), new KeyValuePair<string, string> ("detailonr", data.SourceItem.onrAsInt.ToString ()), new KeyValuePair<string, string> ("onrgnr", data.SourceItem.onrGnrAsInt.ToString ())).Result;
                // A null result leaves the view without a form or reviews; an empty list still
                // builds the form and an empty review list.
                if (reviewRatings != null) {
                    slReviews = new StackLayout ();
                    slReviews.Padding = new Thickness (LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ContentSpacingLeft), (int) LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ContentSpacingRight), (int) LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.DetailSpacingBot));
                    ratings = new List<ratingItem> ();
                    foreach (jsonRating jsItem in reviewRatings) {
                        ratingItem sqlItem = new ratingItem ();
                        sqlItem.loadFromJson (connection.Gnr, true, jsItem);
                        ratings.Add (sqlItem);
                    }
                    // All view building is posted to the main thread, because this method fetches
                    // and converts the data synchronously on the calling thread.
                    Device.BeginInvokeOnMainThread (delegate {
                        LoadStartElements (null, data.SourceItem.Title, null);
                        // Newest review by datum whose deviceId matches this device, or null if
                        // there is none.
                        ratingItem ownRating = ratings.Where (w => w.deviceId.Equals (Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId))).OrderByDescending (o => o.datum).FirstOrDefault ();

                        slForm = new StackLayout ();
                        // Example: with caching off and an own newest review that is locked, the
                        // form is hidden. With no own review, it is shown.
                        slForm.IsVisible = !HttpRequest.EnableCaching && (ownRating == null || (ownRating != null && !ownRating.locked));
                        addContainer (ContainerType.FormInput, slForm, useTopSpacing: true);
                        SfRating sfRating = new SfRating ();
                        sfRating.VerticalOptions = LayoutOptions.FillAndExpand;
                        sfRating.HorizontalOptions = LayoutOptions.FillAndExpand;
                        sfRating.ItemCount = 5;
                        sfRating.ItemSize = 25;
                        // Stars start at 1, and a change to 0 is reset to 1, so a sent review
                        // carries 1 to 5. The reset is queued to the main thread instead of being
                        // set inside the handler.
                        sfRating.Value = 1;
                        sfRating.Precision = Precision.Standard;
                        sfRating.ValueChanged += delegate (object sender, ValueEventArgs e) {
                            if (e.Value == 0) Device.BeginInvokeOnMainThread (() => sfRating.Value = 1);
                        };
                        sfRating.RatingSettings = new SfRatingSettings () {
                            RatedFill = Color.FromRgb (255, 195, 0),
                            UnRatedFill = Color.FromHex ("#FFFFFF"),
                            RatedStroke = Color.FromRgb (255, 195, 0),
                            UnRatedStroke = Color.FromRgb (255, 195, 0)
                        };
                        slForm.Children.Add (sfRating);
                        editorRatingText = new EditorRender ();
                        editorRatingText.HeightRequest = 180;
                        slForm.Children.Add (editorRatingText);
                        Button buttonSend = LayoutSettings.getLayoutButton ();
                        buttonSend.Text = AppResourceTexts.frmSend;
                        slForm.Children.Add (buttonSend);
                        slForm.Children.Add (LayoutSettings.getLayoutLine ());
                        // Existing reviews are appended in the order the server returned them.
                        foreach (ratingItem item in ratings) {
                            AddRating (connection, data, item, insertFirst: false);
                        }
                        buttonSend.Clicked += async delegate {
                            // The dialog buttons depend on the platform: the first two variants
                            // ask Yes/No, the third Ok/Cancel. The matching confirm button is
                            // checked below.
                            App.GetMessageBoxDialog.Invoke (AppResourceTexts.dlgTitleNote, AppResourceTexts.frmSubmitBewerten, DeviceExtensions.OnPlatform (App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), async (s, eb) => {
                                if (eb.ButtonClicked == DeviceExtensions.OnPlatform (App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok)) {
                                    biv.setLoading (true);
                                    try {
                                        string OgrKonfession = "";
                                        // Criteria names and ids are read from the global scope
                                        // (0) for TVBRalsaZa and per Gnr otherwise. Group ids are
                                        // always read from the global scope.
                                        string[] ratingCriterias1 = SqlDatabase.getSetting<string> (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, userSetting.SettingType.InfosRatingCriterias_CriteriaNames, "").Split (';');
                                        string[] ratingCriterias2 = SqlDatabase.getSetting<string> (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, userSetting.SettingType.InfosRatingCriterias_CriteriaIds, "").Split (';');
                                        string[] infosRatingCriterias_GroupIds = SqlDatabase.getSetting<string> (0, userSetting.SettingType.InfosRatingCriterias_GroupIds, "").Split (';');
                                        // Each setting must split into at least two parts, and
                                        // only index 1 of each is sent, in the order id, name,
                                        // group. Example: ids "7;12", names "A;B", groups "3;9"
                                        // give "12;B;9;". Otherwise an empty string is sent.
                                        if (ratingCriterias1.Length > 1 && ratingCriterias2.Length > 1 && infosRatingCriterias_GroupIds.Length > 1) {
                                            OgrKonfession = ratingCriterias2 [1] + ";" + ratingCriterias1 [1] + ";" + infosRatingCriterias_GroupIds [1] + ";";
                                        }
                                        // An item id of 0 and a delete flag of false send a new
                                        // review. A positive return is used as the new review's
                                        // onr; zero or less counts as failure.
                                        int retVal = await connection.setRating (data.SourceItem.onrGnrAsInt, (int) sfRating.Value, editorRatingText.Text, OgrKonfession, 0, data.SourceItem.onrAsInt, false, data.SourceItem is routeItem ? "setroutereview" : "setpoireview");
                                        if (retVal > 0) {
                                            ratingItem item = new ratingItem ();
                                            item.onr = retVal.ToString ();
                                            item.Gnr = connection.Gnr;
                                            item.onrgnr = data.SourceItem.onrgnr;
                                            item.deviceId = Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId);
                                            item.rating = (int) sfRating.Value;
                                            item.ratingText = editorRatingText.Text;
                                            item.datum = DateTime.UtcNow;
                                            // Marked locked so the form stays hidden, matching the
                                            // visibility rule used at load time and after a
                                            // delete.
                                            item.gesperrt = true;
                                            item.locked = true;

                                            // Added to ratings so the own-review lookup and the
                                            // delete handler see the new entry.
                                            ratings.Add (item);
                                            // The new block goes to the top of the list, and the
                                            // form is hidden and reset to one star and empty text.
                                            Device.BeginInvokeOnMainThread (() => {
                                                AddRating (connection, data, item, insertFirst: true);
                                                slForm.IsVisible = false;
                                                editorRatingText.Text = "";
                                                sfRating.Value = 1;
                                            });
                                            App.GetMessageBoxDialog.Invoke (AppResourceTexts.dlgTitleNote, AppResourceTexts.frmSubmitBewertenConfirmed, App.MessageBoxButtons.Ok, null);
                                        } else {
                                            App.GetMessageBoxDialog.Invoke (AppResourceTexts.dlgTitleError, AppResourceTexts.frmSubmitBewertungErr, App.MessageBoxButtons.Ok, null);
                                        }
                                    } catch (Exception e) {
                                        // Any exception from the call or item building is logged
                                        // and reported. The finally block clears the busy
                                        // indicator on every path.
                                        Logger.Log (e.ToString ());
                                        App.GetMessageBoxDialog.Invoke (AppResourceTexts.dlgTitleError, AppResourceTexts.frmSubmitBewertungErr, App.MessageBoxButtons.Ok, null);
                                    } finally {
                                        biv.setLoading (false);
                                    }
                                }
                            });
                        };
                        // Added after the form container, so the review list sits below the form.
                        addContainer (ContainerType.Content, slReviews, useTopSpacing: true);
                    });
                }
            }
        }

        /// <summary>
        /// Builds one review block: stars and date, an optional delete icon for this device's own
        /// reviews, the rating text in a gray frame, and an optional answer in a blue frame. The
        /// block goes to the top of slReviews when insertFirst is set and to the end otherwise.
        /// Requires slReviews and ratings to exist.
        /// </summary>
        private void AddRating (Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data, ratingItem item, bool insertFirst = false) {
            TextLabel lblStars = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelFontAwesomeSolidSubList);
            lblStars.TextColor = Color.FromRgb (255, 195, 0);
            lblStars.Text = "";
            TextLabel lblStarsEmpty = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelFontAwesomeRegularSubList);
            lblStarsEmpty.TextColor = Color.FromRgb (255, 195, 0);
            lblStarsEmpty.Text = "";
            // The filled stars use the solid font and the rest use the regular one, in the same
            // color. Example: rating 3 gives three solid and two outlined stars. Values outside 0
            // to 5 are effectively clamped by the loop.
            for (int i = 0; i < 5; i++) {
                if (i < item.rating) {
                    lblStars.Text += FontAwesome.FAStar;
                } else {
                    lblStarsEmpty.Text += FontAwesome.FAStar;
                }
            }
            TextLabel lblDate = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelListSubItem);
            // Shown as day.month.year from the item's local date.
            lblDate.Text = $" ({item.localDate.ToString("dd.MM.yyyy")})";
            
            StackLayout slRating = new StackLayout ();

            Frame frameRating = new Frame ();
            frameRating.HasShadow = false;
            frameRating.BackgroundColor = Color.LightGray;
            frameRating.Padding = new Thickness (LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ContentSpacingLeft), (int) LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ContentSpacingRight), (int) LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.DetailSpacingBot));
            if (!string.IsNullOrEmpty (item.answerText)) {
                // With an answer present, the rating frame is pulled in on the right and the
                // answer frame on the left by the same amount, so the two appear offset.
                frameRating.Margin = new Thickness (0, 0, LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ContentSpacingRight) * 2, 0);
            }
            StackLayout slStars = new StackLayout () { Spacing = 0, Orientation = StackOrientation.Horizontal, Padding = new Thickness (0, 0, 0, 0) };
            slStars.Children.Add (lblStars);
            slStars.Children.Add (lblStarsEmpty);
            slStars.Children.Add (lblDate);
            ratingItem ownRating = ratings.Where (w => w.deviceId.Equals (Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId))).OrderByDescending (o => o.datum).FirstOrDefault ();
            // The delete icon appears only on this device's reviews and only while caching is off.
            if (!HttpRequest.EnableCaching && item.deviceId.Equals (Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId))) {
                FontAwesomeIconTextLabel lblDel = LayoutSettings.getFontAwesomeIconsLabel (LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge);
                lblDel.Text = FontAwesome.FATimesCircle;
                lblDel.CustomFontSize = lblDate.CustomFontSize * 2;
                lblDel.AltText = AppResourceTexts.sprcleartextfield;
                var tgr = new TapGestureRecognizer ();
                // The item travels in CommandParameter and is read back in the handler below.
                tgr.CommandParameter = item;
                tgr.Tapped += (object ts, EventArgs e) => {
                    App.GetMessageBoxDialog.Invoke (AppResourceTexts.dlgTitleNote, AppResourceTexts.frmDeleteBewerten, DeviceExtensions.OnPlatform (App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), async (s, eb) => {
                        if (eb.ButtonClicked == DeviceExtensions.OnPlatform (App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok)) {
                            biv.setLoading (true);
                            try {
                                ratingItem delItem = (ratingItem) tgr.CommandParameter;
                                int itemOnr = delItem.onrAsInt;
                                // A rating of 0, empty text, the item's onr and a delete flag of
                                // true request deletion through the same endpoint as posting.
                                int retVal = await connection.setRating (data.SourceItem.onrGnrAsInt, 0, "", "", itemOnr, data.SourceItem.onrAsInt, true, data.SourceItem is routeItem ? "setroutereview" : "setpoireview");
                                if (retVal > 0) {
                                    App.GetMessageBoxDialog.Invoke (AppResourceTexts.dlgTitleNote, AppResourceTexts.frmDeleteBewertenConfirmed, App.MessageBoxButtons.Ok, null);
                                    Device.BeginInvokeOnMainThread (delegate {
                                        // The tapped label sits in slStars, whose parent is this
                                        // review's slRating, so the whole block is emptied and
                                        // hidden.
                                        Element slElem = ((Label) ts).Parent.Parent;
                                        if (slElem != null) {
                                            ((StackLayout) slElem).Children.Clear ();
                                            ((StackLayout) slElem).IsVisible = false;
                                        }
                                        ratings.Remove (delItem);
                                        ratingItem currentOwnRating = ratings.Where (w => w.deviceId.Equals (Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId))).OrderByDescending (o => o.datum).FirstOrDefault ();
                                        // After removal, the form is shown again if caching is off
                                        // and this device's newest remaining review is absent or
                                        // unlocked.
                                        if (currentOwnRating == null || (currentOwnRating != null && !currentOwnRating.locked)) slForm.IsVisible = !HttpRequest.EnableCaching;
                                    });
                                } else {
                                    App.GetMessageBoxDialog.Invoke (AppResourceTexts.dlgTitleError, AppResourceTexts.frmDeleteBewertungErr, App.MessageBoxButtons.Ok, null);
                                }
                            } catch (Exception e2) {
                                Logger.Log (e2.ToString ());
                                App.GetMessageBoxDialog.Invoke (AppResourceTexts.dlgTitleError, AppResourceTexts.frmDeleteBewertungErr, App.MessageBoxButtons.Ok, null);
                            } finally {
                                biv.setLoading (false);
                            }
                        }
                    });
                };
                lblDel.GestureRecognizers.Add (tgr);
                lblDel.HorizontalOptions = LayoutOptions.EndAndExpand;
                slStars.Children.Add (lblDel);
            }
            slRating.Children.Add (slStars);
            if (!string.IsNullOrEmpty (item.ratingText)) {
                slRating.Children.Add (frameRating);
                TextLabel lblReviewTextUser = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailViewText);
                lblReviewTextUser.LineBreakMode = LineBreakMode.TailTruncation;
                string shortText = item.ratingText;
                bool showMore = false;
                // Keeps at most 200 characters. If exactly 200 remain, the text is cut after the
                // last space or punctuation mark and a "more" marker is added. Example: a
                // 350-character text whose last space within the first 200 characters is at index
                // 190 keeps 191 characters plus the marker. Without any such character, only the
                // marker remains.
                shortText = shortText.Substring (0, Math.Min (200, shortText.Length));
                if (showMore = shortText.Length == 200) shortText = shortText.Substring (0, shortText.LastIndexOfAny (new char[] { ' ', '!', '.', '?', '-' }) + 1) + "... >" + AppResourceTexts.lblMehr + "<";
                lblReviewTextUser.Text = shortText;
                if (showMore) {
                    var tgr = new TapGestureRecognizer ();
                    tgr.CommandParameter = item.ratingText;
                    tgr.Tapped += (object sender, EventArgs e) => {
                        // Tapping replaces the shortened text with the full text, passed as the
                        // gesture parameter.
                        Device.BeginInvokeOnMainThread (() => lblReviewTextUser.Text = (string) ((TappedEventArgs) e).Parameter);
                    };
                    lblReviewTextUser.GestureRecognizers.Add (tgr);
                }
                frameRating.Content = lblReviewTextUser;
            }
            if (!string.IsNullOrEmpty (item.answerText)) {
                Frame frameAnswer = new Frame ();
                frameAnswer.HasShadow = false;
                frameAnswer.BackgroundColor = Color.LightSkyBlue;
                frameAnswer.Padding = new Thickness (LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ContentSpacingLeft), (int) LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ContentSpacingRight), (int) LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.DetailSpacingBot));
                // The left margin mirrors the right margin of the rating frame above.
                frameAnswer.Margin = new Thickness (LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ContentSpacingRight) * 2, 0, 0, 0);
                StackLayout slAnswer = new StackLayout ();
                TextLabel lblReviewAnsweredBy = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                lblReviewAnsweredBy.Text = item.answerUser;
                TextLabel lblReviewAnswered = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailViewText);
                lblReviewAnswered.LineBreakMode = LineBreakMode.TailTruncation;
                lblReviewAnswered.Text = item.answerText;
                // The author label is added only when an answer user is given; the answer text is
                // always added.
                if (!string.IsNullOrEmpty (item.answerUser)) {
                    slAnswer.Children.Add (lblReviewAnsweredBy);
                }
                slAnswer.Children.Add (lblReviewAnswered);
                frameAnswer.Content = slAnswer;
                slRating.Children.Add (frameAnswer);
            }
            slRating.Children.Add (LayoutSettings.getLayoutLine ());
            // New posts go to the top, and loaded reviews keep their order by being appended.
            if (insertFirst) {
                slReviews.Children.Insert (0, slRating);
            } else {
                slReviews.Children.Add (slRating);
            }
        }
    }
}
