/*
 * Builds a screen with a text entry, help text and a button that gives the entry focus for a
 * limited time. Each click resets a 15-second countdown and focuses the entry. Once the entry has
 * focus, a one-second timer counts down and unfocuses the entry at zero, but only if no timer is
 * already running. A shared running flag also lets the back button stop the timer early.
 */
using System;
using gem2go.data;
using gem2go.data.json;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class cardScannerDetailView : MasterDetailView
    {
        /// <summary>
        /// True while a countdown timer is active. It stops a second timer from starting, and once
        /// cleared it makes the running timer stop on its next tick.
        /// </summary>
        private bool unfocusIntervallRunning;
        /// <summary>
        /// Seconds left before the entry is unfocused. Every click sets it back to 15, which also
        /// extends a countdown that is already running.
        /// </summary>
        private int unfocusIntervall = 15;
        public cardScannerDetailView() : base() { }

        public override bool OnBackButtonPressed()
        {
            // Clearing the flag ends the timer on its next tick, after one more decrement and log
            // entry.
            unfocusIntervallRunning = false;
            return base.OnBackButtonPressed();
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadStartElements(null, "Karten Scanner", null);

                StackLayout inputContainer = new StackLayout();

                /* Eingabefeld */
                EntryRender inputField = new EntryRender(false)
                {
                    HeightRequest = 10
                };
                inputContainer.Children.Add(inputField);
                // The entry stays in the layout and is only shifted by
                // LayoutSettings.appContainerOutOfBounds, so the button can still focus it.
                inputField.TranslationY = LayoutSettings.appContainerOutOfBounds;

                Button button = new Button
                {
                    Text = "Scannen"
                };
                button.Clicked += (s, e) =>
                {
                    unfocusIntervall = 15;
                    inputField.Focus();

                    inputField.Focused += (p, f) =>
                    {
                        if (!unfocusIntervallRunning)
                        {
                            unfocusIntervallRunning = true;
                            // Example: the count starts at 15 and each tick subtracts one. The
                            // 15th tick reaches 0, unfocuses the entry and returns false, so focus
                            // ends about 15 seconds after the timer starts.
                            Device.StartTimer(new TimeSpan(0, 0, 0, 1), () =>
                            {
                                unfocusIntervall--;

                                Logger.Log("cardScanner Intervall: " + unfocusIntervall.ToString());

                                if (unfocusIntervall <= 0)
                                {
                                    if(inputField != null) inputField.Unfocus();
                                    unfocusIntervallRunning = false;
                                    return false;
                                }

                                // Returning the flag keeps ticking until either zero is reached or
                                // the back button clears it.
                                return unfocusIntervallRunning;
                            });
                        }
                    };
                };

                inputField.Completed += (e, s) =>
                {
                    Logger.Log("Scan durchgeführt");
                };

                TextLabel llScanHelpTitle = new TextLabel
                {
                    Text = "So funktionierts:",
                    FontSize = 20,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                TextLabel lblScanHelp = new TextLabel
                {
                    Text = "Lorem ipsum dolor sit amet, consetetur sadipscing elitr, sed diam nonumy eirmod tempor invidunt ut labore et dolore magna aliquyam erat, sed diam voluptua. At vero eos et accusam et justo duo dolores et ea rebum. Stet clita kasd gubergren, no sea takimata sanctus est Lorem ipsum dolor sit amet."
                };

                inputContainer.Children.Add(llScanHelpTitle);
                inputContainer.Children.Add(lblScanHelp);
                inputContainer.Children.Add(button);

                addContainer(MasterDetailView.ContainerType.Content, inputContainer, true, true, null, null, true);
            });
        }
    }
}
