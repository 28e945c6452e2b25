/*
 * Wraps FFImageLoading's CachedImage so that a bindable URL string is resolved against the
 * instance root domain, cached on disk and shown, with optional pinch, pan and double-tap zoom.
 * Setting UrlSource raises PropertyChanged, whose handler builds a Uri source or falls back to
 * noImageSource. Load success and finish are passed on as OnFotoSizeChanged and AfterLoading. The
 * pinch, pan and tap handlers share zoom state through Scale, AnchorX and AnchorY, and on iOS the
 * pan recognizer is attached only while zoomed in.
 */
using FFImageLoading.Forms;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Gem2Go
{
    public class CachedImageFF : FFImageLoading.Forms.CachedImage
    {
        /// <summary>
        /// Registered under the name "UrlSource"; CachedImage_PropertyChanged matches on this
        /// PropertyName, so renaming it breaks loading.
        /// </summary>
        public static readonly BindableProperty CacheUrlSource =
                BindableProperty.Create("UrlSource", typeof(string), typeof(CachedImageFF), null, BindingMode.TwoWay);


        /// <summary>
        /// Resting and maximum zoom factors; a pinch may briefly reach 0.85 to 4.6, and on
        /// completion it springs back into this range.
        /// </summary>
        private const double MIN_SCALE = 1;
        private const double MAX_SCALE = 4;
        private const double OVERSHOOT = 0.15;

        /// <summary>
        /// StartScale is Scale when a pinch begins, and LastScale is the last accepted gesture
        /// scale, used to reject jumps; LastX and LastY are pan start offsets in pixels.
        /// </summary>
        private double StartScale, LastScale;
        private double LastX, LastY;

        /// <summary>
        /// Only the constructor creates the gesture recognizers, so setting this later changes
        /// measuring and resizing but adds no zoom gestures.
        /// </summary>
        public bool EnableZoom = false;

        public object Tag { get; set; }

        public enum ItemCachedImageType
        {
            original
        }

        private ImageSource noImageSource;

        public CachedImageFF setLayoutImage(LayoutSettings.LayoutImage mode)
        {
            LayoutSettings.setLayoutImage(this, mode);
            return this;
        }

        public string UrlSource
        {
            get
            {
                string imgUrl = (string)GetValue(CachedImageFF.CacheUrlSource);

                // Relative paths get the root domain prefixed: "img/a.jpg" becomes root +
                // "/img/a.jpg", anything starting with "http" is returned unchanged, and null or
                // empty gives an empty string.
                return (!string.IsNullOrEmpty(imgUrl) && !imgUrl.StartsWith("http") ? Tools.instanceRootDomain + "/" : "") + imgUrl;
            }
            set
            {
                SetValue(CachedImageFF.CacheUrlSource, value);
            }
        }


        public string GetFilename
        {
            get
            {
                // Hash of the resolved URL, computed with the loader's configured MD5 helper.
                return FFImageLoading.ImageService.Instance.Config.MD5Helper.MD5(UrlSource.ToString());
            }
        }

        public static readonly BindableProperty AltTextProperty =
            BindableProperty.Create("AltText", typeof(string), typeof(CachedImageFF), null, BindingMode.TwoWay);

        public string AltText
        {
            get
            {
                return (string)GetValue(AltTextProperty);
            }
            set
            {
                // The image is exposed to accessibility services only when it has non-empty alt
                // text.
                AutomationProperties.SetIsInAccessibleTree(this, !string.IsNullOrEmpty(value));
                AutomationProperties.SetName(this, value);
                SetValue(AltTextProperty, value);
            }
        }

        PanGestureRecognizer pan;

        public delegate void AfterLoadingEvent(object sender, EventArgs e);
        public event AfterLoadingEvent AfterLoading;

        public delegate void OrientationChanged(object sender, double Width, double Height);
        public event OrientationChanged OnOrientationChanged;


        public delegate void FotoZoomed(object sender, bool zoomedIn);
        public event FotoZoomed OnFotoZoomed;

        public delegate void FotoSizeChanged(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e);
        public event FotoSizeChanged OnFotoSizeChanged;

        /// <summary>
        /// Lets the first sized allocation pass silently so OnOrientationChanged fires only on
        /// later resizes.
        /// </summary>
        bool initialLoaded = false;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != -1 && EnableZoom)
            {
                if (initialLoaded)
                    OnOrientationChanged?.Invoke(this, width, height);

                initialLoaded = true;
            }
        }


        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Each measure pass resets the zoom transform, so a layout change returns the image to
            // its unzoomed, centered state.
            if (EnableZoom)
            {
                Scale = 1;
                TranslationX = TranslationY = 0;
                AnchorX = AnchorY = 0.5;
            }

            return base.OnMeasure(widthConstraint, heightConstraint);
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // Double tap toggles: when zoomed, animate back to scale 1 and no offset; otherwise
            // zoom to MAX_SCALE around the center.
            if (Scale > MIN_SCALE)
            {
                this.ScaleTo(1, (uint)(App.IsAnimationEnabled.Invoke() ? 250 : 0), Easing.CubicInOut);
                this.TranslateTo(0, 0, (uint)(App.IsAnimationEnabled.Invoke() ? 250 : 0), Easing.CubicInOut);
                // On iOS, pan is attached only while zoomed.
                if (Device.RuntimePlatform == Device.iOS)
                    GestureRecognizers.Remove(pan);

                OnFotoZoomed?.Invoke(this, false);
            }
            else
            { 

                AnchorX = AnchorY = 0.5;
                this.ScaleTo(MAX_SCALE, (uint)(App.IsAnimationEnabled.Invoke() ? 250 : 0), Easing.CubicInOut);
                if (Device.RuntimePlatform == Device.iOS)
                    GestureRecognizers.Add(pan);

                OnFotoZoomed?.Invoke(this, true);
            }
        }

        public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // Panning moves the zoom anchor rather than translating the image. With Width
                    // 400 and AnchorX 0.5, LastX is 200; a drag of TotalX +100 gives AnchorX = 1 -
                    // 300/400 = 0.25.
                    LastX = (1 - AnchorX) * Width;
                    LastY = (1 - AnchorY) * Height;
                    break;
                case GestureStatus.Running:
                    AnchorX = Clamp(1 - (LastX + e.TotalX) / Width, 0, 1);
                    AnchorY = Clamp(1 - (LastY + e.TotalY) / Height, 0, 1);
                    break;
            }
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                default:
                    break;
                case GestureStatus.Started:
                    LastScale = e.Scale;
                    StartScale = Scale;
                    AnchorX = e.ScaleOrigin.X;
                    AnchorY = e.ScaleOrigin.Y;
                    break;
                case GestureStatus.Running:
                    // The limit is 0.3 × LastScale, so an update that moves more than 30% from the
                    // last accepted scale is dropped: with LastScale 1.0, an e.Scale of 1.4
                    // differs by 0.4 and is ignored.
                    if (e.Scale < 0 || Math.Abs(LastScale - e.Scale) > LastScale * 1.3 - LastScale)
                        break;

                    LastScale = e.Scale;

                    // e.Scale acts as a per-update factor weighted by the starting scale: with
                    // Scale 2, StartScale 2 and e.Scale 1.05, the result is 2 + 0.05 × 2 = 2.1.
                    var current = Scale + (e.Scale - 1) * StartScale;
                    Scale = Clamp(current, 0.85, 4.6);

                    break;
                case GestureStatus.Completed:
                    // Snaps any overshoot back to the allowed range with a spring animation, or
                    // instantly when animations are disabled.
                    if (Scale > MAX_SCALE)
                        this.ScaleTo(MAX_SCALE, (uint)(App.IsAnimationEnabled.Invoke() ? 250 : 0), Easing.SpringOut);
                    else if (Scale < MIN_SCALE)
                        this.ScaleTo(MIN_SCALE, (uint)(App.IsAnimationEnabled.Invoke() ? 250 : 0), Easing.SpringOut);

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        if (Scale <= MIN_SCALE)
                            GestureRecognizers.Remove(pan);
                        else if (!GestureRecognizers.Contains(pan))
                            GestureRecognizers.Add(pan);
                    }


                    // Tells listeners whether the image is now zoomed in.
                    OnFotoZoomed?.Invoke(this, Scale > MIN_SCALE);
                    break;
            }
        }

        /// <summary>
        /// Checks the minimum first, so if minimum exceeds maximum, values below minimum return
        /// minimum.
        /// </summary>
        private T Clamp<T>(T value, T minimum, T maximum) where T : IComparable
        {
            if (value.CompareTo(minimum) < 0)
                return minimum;
            if (value.CompareTo(maximum) > 0)
                return maximum;
            return value;
        }

        public CachedImageFF(bool EnableZoom = false, bool EnableDoubleTap = true, ImageSource imageSource = null, TimeSpan? cacheDuration = null, ImageSource noImageSource = null, bool isProfilePicture = false, bool enableProgressCircle = false, bool enableIndicator = false)
        {
            // Only non-iOS platforms get the default alt text.
            if (Device.RuntimePlatform != Device.iOS)
                AltText = AppResourceTexts.sprbild;

            this.PropertyChanged += CachedImage_PropertyChanged;
            this.Finish += CachedImageFF_Finish;
            this.Success += CachedImageFF_Success;
            this.Error += CachedImageFF_Error;
            // Images stay cached for seven days unless a duration is passed in.
            this.CacheDuration = cacheDuration ?? TimeSpan.FromDays(7);

            this.EnableZoom = EnableZoom;
            this.noImageSource = noImageSource;

            // These timeouts and the header-duration flag are set on the shared ImageService
            // config, so they apply to every image; offline mode sets both timeouts to 0.
            FFImageLoading.ImageService.Instance.Config.HttpReadTimeout = FFImageLoading.ImageService.Instance.Config.HttpHeadersTimeout = gem2go.data.HttpRequest.EnableOfflineMode ? 0 : 15;
            FFImageLoading.ImageService.Instance.Config.TryToReadDiskCacheDurationFromHttpHeaders = !gem2go.data.HttpRequest.EnableOfflineMode;

            // A directly supplied source bypasses UrlSource and its domain resolution.
            if (imageSource != null)
                Source = imageSource;

            if (EnableZoom)
            { 
                var pinch = new PinchGestureRecognizer();
                pinch.PinchUpdated += OnPinchUpdated;
                GestureRecognizers.Add(pinch);

                pan = new PanGestureRecognizer();
                pan.PanUpdated += OnPanUpdated;

                // Outside iOS the pan recognizer stays attached permanently.
                if (Device.RuntimePlatform != Device.iOS)
                    GestureRecognizers.Add(pan);

                if (EnableDoubleTap)
                {
                    var twotap = new TapGestureRecognizer() { NumberOfTapsRequired = 2 };
                    twotap.Tapped += OnTapped;
                    GestureRecognizers.Add(twotap);
                }

                // Starts from the same neutral transform that OnMeasure restores.
                Scale = 1;
                TranslationX = TranslationY = 0;
                AnchorX = AnchorY = 0.5;
            }
        }

        private void CachedImageFF_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {

        }

        private void CachedImageFF_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {

            // Forwards the original sender and event args unchanged.
            OnFotoSizeChanged?.Invoke(sender, e);


        }

        private void CachedImageFF_Finish(object sender, FFImageLoading.Forms.CachedImageEvents.FinishEventArgs e)
        {
            // Listeners receive this control as sender with empty event args.
            AfterLoading?.Invoke(this, new EventArgs());
        }

        private void CachedImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == CachedImageFF.CacheUrlSource.PropertyName)
            {
                if (!string.IsNullOrEmpty(UrlSource))
                {
                    // Two specific media hosts get a year-long cache; this is set before Source so
                    // it applies to this load.
                    if (UrlSource.Contains("mffiles.mediahost-one.example") || UrlSource.Contains("mffiles.mediahost-two.example"))
                        CacheDuration = TimeSpan.FromDays(365);

                    // new Uri throws on a string that is not a valid absolute URI.
                    Source = ImageSource.FromUri(new Uri(UrlSource));

                    return;
                }

                // An empty URL shows the fallback image, which is null when none was given.
                Source = noImageSource;
            }
        }
    }
}
