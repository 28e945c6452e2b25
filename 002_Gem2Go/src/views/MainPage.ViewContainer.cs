using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.sql;

namespace Gem2Go.views
{
    /// <summary>
    /// Main content page instance
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ContentPage" />
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Flags values are powers of two so buttons can be combined, for example ButtonMap |
        /// ButtonHome is 5.
        /// </summary>
        [Flags]
        public enum BarButtons
        {
            None = 0,
            ButtonMap = 1,
            ButtonSearch = 2,
            ButtonHome = 4,
            ButtonNotification = 8,
            ButtonMapActive = 16,
            ButtonSearchActive = 32,
            Back = 64
        }

#if false // another version of the municipality switch, uncalled; rests on members no part defines
        /// <summary>
        /// Called when [gemeinde switch].
        /// </summary>
        /// <param name="gnr">The gnr.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="sender"></param>
        /// <param name="param"></param>
        /// <param name="clearBackStack">if set to <c>true</c> [clear back stack].</param>
        /// <param name="force"></param>
        public Task<bool> MainPage_OnGemeindeSwitch(int gnr, FavoritenView.GemeindeSwitchMode mode, object sender, object param, bool clearBackStack, bool force)
        {
            var newItems = new List<menuItem>();
            // Data loading runs on a pool thread and is not awaited, so the view switching below
            // starts before newItems is filled.
            Task.Factory.StartNew(() =>
            {
                // A full load is requested for the SOLNOREN variants or when no last data sync time has
                // been stored yet for this Gnr.
                gsv.LoadData(instanceHttpConnection, Tools.instanceConfig, instanceMenuItems, newItems, App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell ||
                                                                                                        SqlDatabase.getSetting(Tools.instanceConfig.Gnr, userSetting.SettingType.Daten_Aktualisierung_Letzten_Datenabgleich, DateTime.MinValue) == DateTime.MinValue);
            });

            SearchVisible = false;

            migrateMenuItems();

            // Views are cleared first so the menu and welcome view for the new municipality are
            // not stacked on the previous one's views.
            MainPage_SwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.ClearAll });
            MainPage_OpenViewMenu(this, new EventArgs());
            if (mode != FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome)
            {
                MainPage_SwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.Welcome, Gemeinde = gnr });
            }

            // Without force, AskBeforeSwitch only asks the user; the generic view is loaded only
            // in the other modes or when force is set.
            if (mode == FavoritenView.GemeindeSwitchMode.AskBeforeSwitch && !force)
            {
                Helpers.Helper.ShouldGemeindeSwitch(gnr);
            }
            else
            {
                MainPage_TriggerContentSwitch(
                    new LoadContentEventArgs()
                    {
                        TargetFunktion = menuItem.TypValues.Gemeinde,
                        Gemeinde = gnr,
                        Target = LoadContentEventArgs.SwitchTarget.GenericView
                    });
            }

            if (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell || mode == FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome)
            {
                switch (Tools.eWorlds)
                {
                    case Tools.Worlds.Talberex:
                        // For Talberex the parking and showing of the application container happen
                        // on the main thread and so run after this method has returned.
                        Device.BeginInvokeOnMainThread(new Action(() =>
                        {
                            viewContainerMain02.viewMove(MainPageViewContainer.ViewParking.Right);
                            ((View)LayoutSettings.getLayoutPosition(LayoutSettings.LayoutPositions.ApplicationContainer, false)).IsVisible = true;
                        }));
                        break;
                    case Tools.Worlds.Default:
                    case Tools.Worlds.Gemeindekarte:
                    case Tools.Worlds.Bonus:
                        viewContainerMain02.viewMove(MainPageViewContainer.ViewParking.Right);
                        break;
                }
                // The first container is shown without animation and without touching IsVisible,
                // since hide is false.
                viewContainerMain01.viewMove(MainPageViewContainer.ViewParking.Visible, false, false);
            }

            // The result is always true and does not wait for the background load or the view
            // moves.
            return Task.FromResult(true);
        }
#endif
    }

    public class MainPageViewContainer : ContentView
    {
        public static readonly BindableProperty RemoveAccessibilityProperty = BindableProperty.Create("RemoveAccessibility", typeof(bool), typeof(MainPageViewContainer), false);
        public bool RemoveAccessibility
        {
            get => (bool)GetValue(RemoveAccessibilityProperty);
            set => SetValue(RemoveAccessibilityProperty, value);
        }
        public MainPageViewContainer()
        {
            SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorWhite)));
        }
        /// <summary>
        /// Gets or sets a value indicating whether [view stack clear parents].
        /// </summary>
        /// <value><c>true</c> if [view stack clear parents]; otherwise, <c>false</c>.</value>
        public bool ViewStackClearParents { get; set; } = false;

        /// <summary>
        /// Define Background of content
        /// </summary>
        /// <value>The content type.</value>
        public enum ViewContentType { Unspecified, MainLayout, InnerLayout, FavoritenLayout, GemeindeStart, Menu, Content, Foto, Settings }

        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        /// <value>The type of the content.</value>
        public ViewContentType ContentType { get; set; } = ViewContentType.Unspecified;

        /// <summary>
        /// Defines the <see cref="ViewContainer" /> MainPage container view position
        /// </summary>
        public enum ViewParking {
            /// <summary>
            /// sichtbar, auf den Parkköpfen
            /// </summary>
            Visible,

            /// <summary>
            /// index plus 1
            /// </summary>
            Right,

            /// <summary>
            /// index minus 1
            /// </summary>
            Left
        }

        /// <summary>
        /// Gets or sets the park position.
        /// </summary>
        /// <value>The park position.</value>
        public ViewParking ParkPosition { get; set; } = ViewParking.Visible;

        /// <summary>
        /// Lays out children
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // set location to parking heads
            if (ParkPosition != ViewParking.Visible)
            {
                // Layout passes reset nothing else, so a parked view is re-placed one container
                // width left or right on every layout; a width change therefore moves parked views
                // along with it.
                TranslationX = (ParkPosition == ViewParking.Left ? -1 : 1) * LayoutSettings.appContainerWidthCurrent;
                TranslationY = LayoutSettings.appContainerOutOfBounds;
            }
            base.LayoutChildren(x, y, width, height);
        }

        /// <summary>
        /// Gets or sets the content currently shown
        /// </summary>
        /// <value>The content.</value>
        public new View Content
        {
            get => base.Content;
            set
            {
                // new content will be loaded, content loaded event must be registered before the content is set - so event argumnets doesn't get lost!
                if (Content is null && value is ViewContainer)
                {
                    (value as ViewContainer).ContentLoaded += MainViewViewContainer_ContentLoaded;
                }

                base.Content = value;
            }
        }

        /// <summary>
        /// Once the content has loaded, the container slides to the visible spot, animated and made
        /// visible.
        /// </summary>
        private void MainViewViewContainer_ContentLoaded(object sender, EventArgs e) => viewMove(ViewParking.Visible, true, true);

        /// <summary>
        /// Views the move.
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="animate">if set to <c>true</c> [animate].</param>
        /// <param name="hide">if set to <c>true</c> [hide].</param>
        /// <returns></returns>
        public Task<bool> viewMove(ViewParking destination, bool animate = true, bool hide = true)
        {
            Task<bool> task = null;

            var processMove = true;
            if (processMove)
            {
                // processMove is always true here, so the delay task is what callers await and
                // positions are set immediately; the TranslateTo branches below are never taken.
                task = DelayTaskAsync(animate ? 0 : 0);
            }

            // move to parking head right
            switch (destination)
            {
                case ViewParking.Right:
                    if (processMove)
                    {
                        TranslationX = LayoutSettings.appContainerWidthCurrent;
                        TranslationY = LayoutSettings.appContainerOutOfBounds;
                    }
                    else
                    {
                        task = this.TranslateTo(LayoutSettings.appContainerWidthCurrent, 0, animate ? 250u : 0u);
                    }
                    break;

                // move to parking head left
                case ViewParking.Left:
                    if (processMove)
                    {
                        TranslationX = -LayoutSettings.appContainerWidthCurrent;
                        TranslationY = LayoutSettings.appContainerOutOfBounds;
                    }
                    else
                    {
                        task = this.TranslateTo(-LayoutSettings.appContainerWidthCurrent, 0, animate ? 250u : 0u);
                    }
                    break;

                // return to origin visible at mid
                case ViewParking.Visible:
                    // IsVisible is set on the main thread because viewMove can be called from a
                    // continuation or background path; it is only restored when hide is true,
                    // matching the hiding rule for other destinations.
                    Device.BeginInvokeOnMainThread(new Action(() =>
                    {
                        if (hide)
                        {
                            IsVisible = true;
                        }
                    }));

                    if (processMove)
                    {
                        TranslationY = 0;
                        TranslationX = 0;
                    }
                    else
                    {
                        TranslationY = 0;
                        task = this.TranslateTo(0, 0, animate ? 250u : 0u);
                    }
                    break;

                default:
                    if (processMove)
                    {
                        TranslationY = 0;
                        TranslationX = 0;
                    }
                    else
                    {
                        TranslationY = 0;
                        task = this.TranslateTo(0, 0, animate ? 250u : 0u);
                    }
                    break;
            }

            // A move to Visible never hides the view; any other destination hides it only when
            // hide is true, and TranslationY is pushed out of bounds again so a later layout keeps
            // it off-screen.
            if (destination != ViewParking.Visible && hide)
            {
                // Hiding runs after the delay task finishes and is marshalled to the main thread
                // because the continuation may run on a pool thread; it returns the earlier result
                // so callers still get true.
                task = task.ContinueWith(t => {
                    Device.BeginInvokeOnMainThread(new Action(() =>
                    {
                        IsVisible = false;
                        TranslationY = LayoutSettings.appContainerOutOfBounds;
                    }));

                    return t.Result;
                });
            }

            // ParkPosition is updated before the returned task completes, so LayoutChildren
            // already uses the new parking place even while the hide continuation is pending.
            ParkPosition = destination;
            // wenn wieder auf Platz eins, aktualisiere die Bar-Buttons
            if (ParkPosition == ViewParking.Visible && (Content is ViewContainer))
            {
                (Content as ViewContainer).RestoreBarButtons();
            }

            return task;
        }

        /// <summary>
        /// Delays the task asynchronous.
        /// </summary>
        /// <param name="milliSeconds">The milli seconds.</param>
        /// <returns></returns>
        public async Task<bool> DelayTaskAsync(int milliSeconds)
        {
            // With zero milliseconds this still completes asynchronously, so the continuation
            // above runs after the current call returns.
            await Task.Delay(milliSeconds);
            return true;
        }
    }
}
