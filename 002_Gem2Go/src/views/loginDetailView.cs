/*
 * Builds a collapsible change-password panel: a tappable header row with a title, a key icon and a
 * chevron sits above a content area holding user name, new password and confirmation fields plus a
 * save button. The three entries are stored in class fields rather than locals, so they stay
 * reachable after this method returns. Saving is wired to BtnSave_Clicked and header taps to
 * RowHeaderTapGestureRecognizer_Tapped. The content area, its field grid and the root itself all
 * start out passed to setIsVisible with false or created with IsVisible false.
 */
using Xamarin.Forms;
using System.Windows.Input;
using Gem2Go.views;
using Gem2Go.Api.TalberexMobileApi;

namespace Gem2Go.views
{
    public partial class loginDetailView : MasterDetailView
    {
        #region get UserPassword changing view

        /// <summary>
        /// Builds the whole panel anew on each call and reassigns entryUserName, entryPasswort and
        /// entryPasswortBestaetigen, so a second call replaces the entries used by an earlier
        /// panel.
        /// </summary>
        StackLayout GetChangeUserPwdView()
        {

            var stackRoot = new StackLayout { Spacing = 0 };
            setIsVisible(stackRoot, false);

            // One star column only; rows are appended one by one further down, each with Auto
            // height, so the grid's height follows its children.
            var gUserData = new Grid { ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }, ColumnSpacing = 10 };

            #region add data

            #region UserName
            entryUserName = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmUserName, };
            // Both password entries use the Password input type, so the typed text is masked.
            entryPasswort = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmPassword, InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Password };
            entryPasswortBestaetigen = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.btnConfirmPassword, InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Password };

            // All three entries are wrapped by GetFormInput with the same two true flags.
            var formUserName = GetFormInput(entryUserName, true, true);


            #endregion

            #region Passwort new

            var formPasswortNew = GetFormInput(entryPasswort, true, true);

            #endregion

            #region Passwort confirm

            var formPasswortConfirm = GetFormInput(entryPasswortBestaetigen, true, true);

            #endregion

            #region content navigation

            var btnSave = new TorreviaButton(AppResourceTexts.lblSpeichern);
            // The button is the only control in this form that triggers saving.
            btnSave.Clicked += BtnSave_Clicked;

            #endregion


            #endregion

            #region build view

            // Each row is added before the child placed in it, giving the order user name 0, new
            // password 1, confirmation 2, save button 3.
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(formUserName, 0, 0);

            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(formPasswortNew, 0, 1);

            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(formPasswortConfirm, 0, 2);

            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(btnSave, 0, 3);

            setIsVisible(gUserData, false);

            var stackExpander = new StackLayout();

            var stackContent = new StackLayout { Spacing = 0, IsVisible = false };

            // The title takes the star column and the two icons take Auto columns at the right.
            // The right padding is half the content right spacing, and the key icon gets the other
            // half as its own right padding; with a spacing of 20, that is 10 after the chevron
            // and 10 between the icons.
            var gridHeader = new Grid
            {
                ColumnSpacing = 0,
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 10, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };

            var lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold, null, false);
            lblHeader.Text = AppResourceTexts.lblChangePassword;
            lblHeader.HorizontalTextAlignment = TextAlignment.Start;
            lblHeader.VerticalTextAlignment = TextAlignment.Center;
            gridHeader.Children.Add(lblHeader, 0, 0);
            // The title, the icons and the wrapper layouts are kept out of the accessibility tree,
            // so a screen reader meets only the header grid, named from the title plus the
            // sprclicktoopen text.
            AutomationProperties.SetIsInAccessibleTree(lblHeader, false);


            var imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            imgFont.Text = FontAwesome.FAKey;
            imgFont.VerticalTextAlignment = TextAlignment.Center;
            // The icons copy the title's font size, so they scale along with it.
            imgFont.CustomFontSize = lblHeader.CustomFontSize;
            imgFont.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
            gridHeader.Children.Add(imgFont, 1, 0);
            AutomationProperties.SetIsInAccessibleTree(imgFont, false);


            var imgFontExpander = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            imgFontExpander.Text = FontAwesome.FAChevronDown;
            imgFontExpander.VerticalTextAlignment = TextAlignment.Center;
            imgFontExpander.CustomFontSize = lblHeader.CustomFontSize;
            gridHeader.Children.Add(imgFontExpander, 2, 0);
            AutomationProperties.SetIsInAccessibleTree(imgFontExpander, false);

            AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + AppResourceTexts.sprclicktoopen);
            AutomationProperties.SetIsInAccessibleTree(gridHeader, true);

            imgFontExpander.Text = FontAwesome.FAChevronDown;

            // Colors come from ThemeColor bindings rather than fixed values, so they follow theme
            // changes after creation.
            lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

            var frameExpander = new Xamarin.Forms.PancakeView.PancakeView();

            // The tap recognizer goes on the whole header grid, so a tap anywhere in the row
            // counts, not only on the chevron.
            TapGestureRecognizer rowHeaderTapGestureRecognizer = new TapGestureRecognizer();
            rowHeaderTapGestureRecognizer.Tapped += RowHeaderTapGestureRecognizer_Tapped;

            // stackContent sits below the header inside stackExpander, which is the part kept
            // hidden until the header is used.
            stackContent.Children.Add(gUserData);
            gridHeader.GestureRecognizers.Add(rowHeaderTapGestureRecognizer);

            AutomationProperties.SetIsInAccessibleTree(stackExpander, false);
            stackExpander.Children.Add(gridHeader);
            stackExpander.Children.Add(stackContent);

            var gridExpander = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { stackExpander } };
            AutomationProperties.SetIsInAccessibleTree(gridExpander, false);

            frameExpander.Border = new Xamarin.Forms.PancakeView.Border { Thickness = 4 };
            // The border uses the same ColorBackgroundOdd binding as the header background, so the
            // header blends into the frame edge.
            frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
            // The radius of 10 is scaled by LayoutSettings.reduzeFaktor; a factor of 0.8 gives 8.
            frameExpander.CornerRadius = 10 * LayoutSettings.reduzeFaktor;
            frameExpander.Padding = 0;
            frameExpander.Content = gridExpander;
            frameExpander.HasShadow = false;
            frameExpander.IsClippedToBounds = false;
            AutomationProperties.SetIsInAccessibleTree(frameExpander, false);

            stackContent.Padding = 8;

            // The small root padding leaves space around the 4-wide frame border.
            stackRoot.Padding = 2;
            stackRoot.Children.Add(frameExpander);

            #endregion





            return stackRoot;
        }

        #endregion
    }
}
