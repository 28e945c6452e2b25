using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Sheet that slides up from the bottom over a dimmed page. Closed, it is hidden and lets taps
    /// through. Dragging it down or tapping the dimmed page closes it and raises OnPanClosed.
    /// </summary>
    public class BottomSheetMenu : Grid
    {
        public event EventHandler OnPanClosed;

        public readonly ContentView sheet;
        private readonly BoxView backdrop;
        private StackLayout sheetContent;
        private double panStart;

        public BottomSheetMenu()
        {
            IsVisible = false;
            InputTransparent = true;
            backdrop = new BoxView { Color = Color.FromRgba(0, 0, 0, 0.4) };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => ClosedByUser();
            backdrop.GestureRecognizers.Add(tap);

            sheet = new ContentView { VerticalOptions = LayoutOptions.End, Padding = new Thickness(0, 10, 0, 0) };
            sheet.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += Pan_PanUpdated;
            sheet.GestureRecognizers.Add(pan);

            Children.Add(backdrop);
            Children.Add(sheet);
        }

        public bool closingSheet { get; private set; }

        public bool HasContent
        {
            get { return sheetContent != null; }
        }

        public StackLayout SheetContent
        {
            get { return sheetContent; }
            set
            {
                sheetContent = value;
                sheet.Content = value;
                // Only a shown sheet is laid out, and the caller opens it once its content has a height:
                // new content waits below the screen until OpenSheet.
                if (value != null && !IsVisible)
                {
                    sheet.TranslationY = 10000;
                    IsVisible = true;
                }
            }
        }

        public Thickness SheetPadding
        {
            get { return sheet.Padding; }
        }

        public double SheetHeight
        {
            get { return sheet.HeightRequest; }
            set { sheet.HeightRequest = value; }
        }

        private int openings;

        /// <summary>
        /// Opens the sheet; with autoHide it closes itself again after five seconds, unless it was opened again since.
        /// </summary>
        public void OpenSheet(bool autoHide)
        {
            if (!HasContent)
                return;
            IsVisible = true;
            InputTransparent = false;
            sheet.TranslationY = 0;
            int opening = ++openings;
            if (autoHide)
            {
                Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                {
                    if (!InputTransparent && opening == openings)
                        CloseSheet();
                    return false;
                });
            }
        }

        public async void CloseSheet(bool animate = true)
        {
            closingSheet = true;
            InputTransparent = true;
            if (animate && IsVisible && SheetHeight > 0)
                await sheet.TranslateTo(0, SheetHeight, 250);
            IsVisible = false;
            sheet.TranslationY = 0;
            closingSheet = false;
        }

        private void Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    panStart = sheet.TranslationY;
                    break;
                case GestureStatus.Running:
                    sheet.TranslationY = Math.Max(0, panStart + e.TotalY);
                    break;
                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    if (sheet.TranslationY > sheet.Height / 3)
                        ClosedByUser();
                    else
                        sheet.TranslationY = 0;
                    break;
            }
        }

        private void ClosedByUser()
        {
            CloseSheet();
            OnPanClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
