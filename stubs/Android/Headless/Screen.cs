// Stand-in for the Android Forms platform's window: the main page and the modal pages, laid out at screen size
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Headless
{
    /// <summary>
    /// Keeps the main page and a list of modal pages, and lays each shown page out at the 360 x 640
    /// screen size. It sends appearing and disappearing as pages change. Each element added to the
    /// application is enabled and given its exported renderer, or itself as its renderer; a removed
    /// element has its renderer disposed and cleared.
    /// </summary>
    public class Screen : INavigation
    {
        readonly Application application;
        readonly global::Android.Content.Context context;
        readonly List<Page> modals = new List<Page>();
        Page shown;

        public Screen(Application application, global::Android.Content.Context context)
        {
            this.application = application;
            this.context = context;
            application.NavigationProxy.Inner = this;
            Enable(application);
            application.DescendantAdded += (s, e) => Enable(e.Element);
            application.DescendantRemoved += (s, e) =>
            {
                foreach (var v in e.Element.Descendants().Prepend(e.Element).OfType<VisualElement>())
                {
                    Platform.Android.Platform.GetRenderer(v)?.Dispose();
                    v.FocusChangeRequested -= Focus.Requested;
                    v.ClearValue(RendererProperty);
                }
            };
        }

        // Android's platform sets each element's attached "Renderer" when it gets one, and clears it when the renderer goes
        static readonly BindableProperty RendererProperty = Platform.Android.Platform.RendererProperty;

        // What a renderer does for each element: the element may now measure and lay out; a type with an exported
        // renderer gets one
        void Enable(Element element)
        {
            foreach (var e in element.Descendants().Prepend(element))
                if (e is VisualElement visual)
                {
                    visual.IsPlatformEnabled = true;
                    if (visual.GetValue(RendererProperty) == null)
                    {
                        visual.FocusChangeRequested += Focus.Requested;
                        visual.SetValue(RendererProperty, (object)Platform.Android.Platform.CreateRendererWithContext(visual, context) ?? visual);
                    }
                }
        }

        static void LayOut(Page page)
        {
            var size = Device.Info.ScaledScreenSize;
            page.Layout(new Rectangle(0, 0, size.Width, size.Height));
        }

        // The page a person sees: the top modal page, else the main page
        public Page Top => modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;

        public void ShowMainPage()
        {
            var page = application.MainPage;
            if (page == shown)
                return;
            shown?.SendDisappearing();
            shown = page;
            if (page == null)
                return;
            Enable(page);
            LayOut(page);
            page.SendAppearing();
        }

        public IReadOnlyList<Page> ModalStack => modals.ToList();
        public IReadOnlyList<Page> NavigationStack => application.MainPage == null ? new List<Page>() : new List<Page> { application.MainPage };

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

        /// <summary>
        /// The animated flag is ignored, and the task is already finished when it is returned.
        /// </summary>
        public Task PushModalAsync(Page modal, bool animated)
        {
            Top?.SendDisappearing();
            modals.Add(modal);
            Enable(modal);
            LayOut(modal);
            modal.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var modal = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            modal.SendDisappearing();
            Top?.SendAppearing();
            return Task.FromResult(modal);
        }

        static InvalidOperationException NotSupported(string what) => new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");

        public void InsertPageBefore(Page page, Page before) => throw NotSupported("InsertPageBefore");
        public Task<Page> PopAsync() => throw NotSupported("PopAsync");
        public Task<Page> PopAsync(bool animated) => throw NotSupported("PopAsync");
        public Task PopToRootAsync() => throw NotSupported("PopToRootAsync");
        public Task PopToRootAsync(bool animated) => throw NotSupported("PopToRootAsync");
        public Task PushAsync(Page page) => throw NotSupported("PushAsync");
        public Task PushAsync(Page page, bool animated) => throw NotSupported("PushAsync");
        public void RemovePage(Page page) => throw NotSupported("RemovePage");
    }
}
