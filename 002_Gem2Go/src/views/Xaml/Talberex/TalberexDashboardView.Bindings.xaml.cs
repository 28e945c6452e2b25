/*
 * Sets up the dashboard view in its constructor. It lays out the grid rows and adds tap gestures
 * that navigate to app locations. One-way bindings feed a capacity bar from CapacityFacade values
 * through CapacityFacadeConverter, style a nav button through NavButtonConverter, and show a star
 * icon when recommendations exist. It then queues a map with a single pin onto the main thread.
 * Failures while setting up the map go to TriggerError, except that a TypeInitializationException
 * is rethrown when the home URL contains "local".
 */
using System;
using Gem2Go.Contracts.Models.Api.AccessControl.Capacity;
using Gem2Go.core.Utils;
using Gem2Go.views.ViewModels.Callendar;
using Orientation = Gem2Go.Contracts.Models.Orientation;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Gem2Go.Contracts.Models.ViewModels.Talberex.Dashboard;

namespace Gem2Go.views.Xaml.Talberex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalberexDashboardView : ViewContainer
    {
        /// <summary>
        /// Casts Context on every read, so a Context of any other type throws InvalidCastException
        /// here.
        /// </summary>
        [AccessViewModel]
        public TalberexDashboardContext DataModel => (TalberexDashboardContext) Context;

        public TalberexDashboardView() : base("Talberex-Dashboard", ViewType.Talberex)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            #region Bindings

            #region Talberex View

            // Grid rows come from the shared ViewConfig ratio and row spacing, keeping the layout
            // consistent with other views built the same way.
            TalberexGrid.RowDefinitions =
                ViewConfig.CreateRowDefinitionCollection(ViewConfig.basicViewRatio, ViewConfig.rowSpace);
            #endregion

            #region Talberex Capacity Bar
            // Tapping anywhere on the capacity bar navigates to the calendar location.
            ViewConfig.AddLayoutTapGestureRecognizer(TalberexCapacityBar, Location.ToCallendarView);
            
            this.SetBinding(TalberexCapacityBarLblLoc, Label.TextProperty,
                new Binding(nameof(CapacityFacade.Capacity) + "." + nameof(Capacity.Location), BindingMode.OneWay,
                    new CapacityFacadeConverter(), ConverterParameter.Empty
                ));

            // One converter instance is shared by the bindings below, while the location label and
            // the Context binding each use their own instance.
            CapacityFacadeConverter converter = new CapacityFacadeConverter();
            this.SetBinding(TalberexCapacityBarLblFree, Label.TextProperty,new Binding(nameof(CapacityFacade.Free), BindingMode.OneWay, converter, ConverterParameter.Empty));
            this.SetBinding(TalberexCapacityBarOpenText, Label.TextProperty,new Binding(nameof(CapacityFacade.OpenText),BindingMode.OneWay, converter, ConverterParameter.Empty));
            // The opening-state label takes both its text and its background colour from the
            // facade, so the two stay in step.
            this.SetBinding(TalberexCapacityBarOpenText, Label.BackgroundColorProperty,new Binding(nameof(CapacityFacade.OpenColor), BindingMode.OneWay,converter, ConverterParameter.Empty));
            this.SetBinding(this, ContextProperty, new Binding(nameof(TalberexDashboardContext.CapacityFacade), BindingMode.OneWay,new CapacityFacadeConverter()));

            this.SetBinding(CapacityBarLblOccupancy, Label.TextProperty, new Binding(nameof(CapacityFacade.CapacityText), BindingMode.OneWay,converter, ConverterParameter.Empty));
            
            // The outer bar's colour and the inner bar's width request are bound separately, so
            // the capacity colour and the fill level update independently.
            GVProgressBarOut.SetBinding(BoxView.BackgroundColorProperty, new Binding(nameof(CapacityFacade.CapacityColor), BindingMode.OneWay,converter, ConverterParameter.Empty));
            
            GVProgressBarIn.SetBinding(WidthRequestProperty, new Binding(nameof(CapacityFacade.CapacityValue),BindingMode.OneWay,converter, ConverterParameter.Empty));
            new WidthRequestConverter(this.TalberexCapacityBar, this.GVProgressBarCenter);
            #endregion


            // Each nav button property gets its own NavButtonConverter instance, and all three
            // bindings read from the same source.
            TalberexNavButton.SetBinding(Label.TextColorProperty, new Binding(nameof(NavButton.Color), BindingMode.OneWay, new NavButtonConverter()));
            TalberexNavButton.SetBinding(Label.BackgroundColorProperty, new Binding(nameof(NavButton.BackgroundColor), BindingMode.OneWay, new NavButtonConverter()));
            TalberexNavButton.SetBinding(Label.FontAttributesProperty, new Binding(nameof(NavButton.FontAttributes), BindingMode.OneWay, new NavButtonConverter()));

            #region LabelTapGesture

            ViewConfig.AddLayoutTapGestureRecognizer(
                MyPastServicesBtnView,
                Location.PastServicesCardForm);

            // Children are addressed by index, so the XAML layout must hold the tappable header at
            // index 0 and the icon button at index 1.
            ViewConfig.AddLayoutTapGestureRecognizer(
                EmpfehlungenLayout.Children[0],
                Location.EditReccomendations);

            // Shared styling for the recommendations button: both icon and text use the dark theme
            // colour at size 16 and are aligned to the end.
            var step = new IconTextButton.CustomSettings
            {
                IconColor = Theme.FirstColorDark,
                TextColor = Theme.FirstColorDark,
                IconFontSize = 16,
                TextFontSize = 16,
                BackgroundColor = Theme.BackgroundColor,
                TextAlign = TextAlignment.End
            };

            // The icon is a filled star under ModernUi or a plain star otherwise, but only when
            // both arguments arrive and the recommendations collection is non-empty. For example,
            // three recommendations with ModernUi off gives Icons.Star, and an empty collection
            // gives string.Empty.
            EmpfehlungenLayout.Children[1].SetBinding(IconTextButton.IconProperty,
                new Binding(nameof(TalberexDashboardContext.Reccomendations.Count), BindingMode.OneWay,
                    new FuncMultiBinding(
                        a => a.Length == 2 && ((ObservableCollection<string>)a[1]).Count > 0 ? ViewConfig.ModernUi ? Icons.StarFilled : Icons.Star : string.Empty,
                        ()=> TalberexDashboardContext.Reccomendations, ()=> this.Context
                    )));
            ((IconTextButton)EmpfehlungenLayout.Children[1]).CustomUiSettings = step;
            ViewConfig.AddLayoutTapGestureRecognizer(EmpfehlungenLayout.Children[1], Location.ReccomendationsView);
            #endregion
            #endregion



            #region Map
            try
            {
                // Map construction is queued on the main thread, and the returned task is
                // discarded.
                _ = Device.InvokeOnMainThreadAsync(() =>
                {
                    var pos = new Position(47.407864508060745, 9.250087394932423);
                    // The span is centred on the pin position with a 5 m radius, and the user's
                    // own location is shown.
                    Map map = new Map(MapSpan.FromCenterAndRadius(pos, Distance.FromMeters(5)))
                    {
                        IsShowingUser = true,
                    };
                    var pin = new Pin
                    {
                        Label = "Talberex Kindertagespflege",
                        Address = "Musterstraße 1, 12345 Musterstadt, Deutschland",
                        Type = PinType.Place,
                        Position = pos,
                    };

                    map.Pins.Add(pin);

                    MapListStackLayout.Children.Add(map);
                });
            }
            catch (TypeInitializationException e)
            {
                // A lowercased HomeUrl such as one containing "localhost" matches "local" and
                // rethrows. Any other URL falls through to TriggerError.
                switch (ViewConfig.HomeUrl.ToLower().Contains("local"))
                {
                    case true: throw e;
                    default:
                        break;
                }
                TriggerError();
            }
            catch (Exception e)
            {
                // Every other exception is reported through TriggerError instead of being thrown.
                TriggerError();
            }
            #endregion


        }
    }
}
