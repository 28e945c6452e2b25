/*
 * Scrolls a label wider than the view like a ticker, moving half a unit per step on the main
 * thread with MenuAnimation calling itself again. StartScroll waits in the background for layout
 * widths and then starts a chain. StopScroll clears the running flag so the next step ends the
 * chain. A generation counter ends older chains when StartScroll runs again.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// TORREVIA ScrollTicker View
    /// </summary>
    public class TorreviaScrollTicker : ScrollView
    {
        /// <summary>
        /// When true, the ticker scrolls to the end and then back; when false, it jumps to the
        /// start after reaching the end.
        /// </summary>
        public bool AllowRight = true;
        public bool scrollTaskRunning = false;
        /// <summary>
        /// Incremented by StartScroll. Each chain keeps the value it started with and stops after
        /// an await once the two differ.
        /// </summary>
        private int scrollGeneration = 0;
        /// <summary>
        /// Runs the forward phase while x is below width, and the backward phase when width is 0
        /// and x is above it. totalWidth carries the label width between phases.
        /// </summary>
        public void MenuAnimation(double x, double width, double totalWidth)
        {
            int gen = scrollGeneration;
            try
            {
                if (scrollTaskRunning && this != null)
                {
                    if (x < width)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await ScrollToAsync(x, 0, false);
                            if (x == 0)
                            {
                                await Task.Delay(1000);
                            }
                            await Task.Delay(10);
                            if (gen != scrollGeneration) return;
                            // Compares against the truncated width: with width 300.7, the forward
                            // phase ends once x reaches 299.5.
                            if (x + 0.5 >= (int)width)
                            {
                                if (AllowRight == true)
                                {
                                    await Task.Delay(2000);
                                    if (gen != scrollGeneration) return;
                                    MenuAnimation(totalWidth, 0, totalWidth);
                                }
                                else
                                {
                                    MenuAnimation(0, totalWidth, totalWidth);
                                }
                            }
                            else
                            {
                                MenuAnimation(x + 0.5, width, totalWidth);
                            }
                        });
                    }
                    else if (AllowRight == true && x > width)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await ScrollToAsync(x, 0, false);
                            await Task.Delay(10);
                            if (gen != scrollGeneration) return;
                            // Steps back by 0.5 until the next step would reach 0 or less, then
                            // pauses two seconds and restarts forward from 0.
                            if (x - 0.5 > 0)
                            {
                                MenuAnimation(x - 0.5, 0, totalWidth);
                            }
                            else
                            {
                                await Task.Delay(2000);
                                if (gen != scrollGeneration) return;
                                MenuAnimation(0, totalWidth, totalWidth);
                            }
                        });
                    }
                    else
                    {
                        MenuAnimation(0, totalWidth, totalWidth);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        public void StartScroll(TextLabel lblScroll)
        {
            Task task = new Task(async () =>
            {
                scrollGeneration++;
                scrollTaskRunning = true;

                // Retries up to ten times, 500 ms apart, only while both the label and the view
                // still report a negative width, as they do before layout.
                for (int Retry = 10; Retry > 0 && (lblScroll.Width < 0 && Width < 0); Retry--)
                {
                    await Task.Delay(500);
                }
                await Task.Delay(500);
                if (lblScroll.Width > Width)
                {
                    if (AllowRight == false)
                    {
                        // Widens the label by one view width while the chain still ends at the old
                        // label width. Scrolling to that end therefore shows the added part before
                        // the jump back to 0.
                        Device.BeginInvokeOnMainThread(() => lblScroll.WidthRequest = lblScroll.Width + Width);
                        MenuAnimation(0, (int)lblScroll.Width, (int)lblScroll.Width);
                    }
                    else
                    {
                        MenuAnimation(0, (int)lblScroll.Width, (int)lblScroll.Width);
                    }
                }
            });
            task.Start();
        }

        /// <summary>
        /// Takes effect at the next step, not immediately: a step already queued still scrolls
        /// once.
        /// </summary>
        public void StopScroll()
        {
            scrollTaskRunning = false;
        }
    }
}
