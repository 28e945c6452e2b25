// Part of the phone stand-in: counts the app's web calls in flight, from the events every HttpClient of the process raises.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Device
{
    static class WebCalls
    {
        static int inFlight;
        public static int InFlight => Volatile.Read(ref inFlight);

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
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                            Interlocked.Increment(ref inFlight);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                            Interlocked.Decrement(ref inFlight);
                    }), (name, a, b) => true);
            }));
        }

        // Each start of the app begins with no call in flight: a call of an earlier start that ends later is not counted down.
        public static void Watch() => Interlocked.Exchange(ref inFlight, 0);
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
