// Part of the phone stand-in: counts the app's web calls in flight, from the events every HttpClient of the process raises.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Device
{
    static class WebCalls
    {
        static readonly object gate = new object();
        static int inFlight, generation;

        // the count belongs to one start of the app: a call of an earlier start that ends after a new one began is not counted down
        public static int InFlight
        {
            get
            {
                lock (gate)
                    return generation == Xamarin.Forms.Platform.Android.UiThread.Generation ? inFlight : 0;
            }
        }

        static WebCalls()
        {
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        // calls of an app started earlier in this process are not waited for
                        if (Xamarin.Forms.Platform.Android.UiThread.Origin != Xamarin.Forms.Platform.Android.UiThread.Generation)
                            return;
                        lock (gate)
                        {
                            if (generation != Xamarin.Forms.Platform.Android.UiThread.Generation)
                            {
                                generation = Xamarin.Forms.Platform.Android.UiThread.Generation;
                                inFlight = 0;
                            }
                            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                                inFlight++;
                            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                                inFlight--;
                        }
                    }), (name, a, b) => true);
            }));
        }

        public static void Watch()
        {
        }
    }

    // Hands each value to an action (what the diagnostic events are read with).
    public class Observer<T> : IObserver<T>
    {
        readonly Action<T> next;
        public Observer(Action<T> next) => this.next = next;
        public void OnNext(T value) => next(value);
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }
}
