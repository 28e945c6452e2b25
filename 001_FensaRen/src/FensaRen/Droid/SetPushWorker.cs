using System;

using Android.Content;

using AndroidX.Work;

using gem2go.data;

using Gem2Go;

namespace FensaRen.Droid
{
    /// <summary>
    /// Background work queued by FBMessagingService: tells the server that the push message msgId of
    /// municipality gnr has arrived on this device.
    /// </summary>
    public class SetPushWorker : Worker
    {
        public SetPushWorker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }

        public override Result DoWork()
        {
            int gnr = InputData.GetInt("gnr", 0);
            Guid msgId;
            if (gnr <= 0 || !Guid.TryParse(InputData.GetString("msgId"), out msgId))
                return Result.InvokeFailure();

            new Gem2GoHttpConnection(gnr, (int)App.CurrentLanguage, null, false).setPushEmpfangen(msgId).Wait();
            return Result.InvokeSuccess();
        }
    }
}
