// Stand-in for Android.Bluetooth and Android.Bluetooth.LE: a scanner that hears what the phone puts on the air
using System;
using System.Collections.Generic;

namespace Android.Bluetooth
{
    public class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string address)
        {
            Address = address;
        }

        public string Address { get; }
    }

    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter { get; } = new BluetoothAdapter();
    }

    public class BluetoothAdapter : Java.Lang.Object
    {
        /// <summary>
        /// Always reports the adapter as on, unlike Android, where this follows the adapter's real
        /// state.
        /// </summary>
        public bool IsEnabled => true;
        public LE.BluetoothLeScanner BluetoothLeScanner { get; } = new LE.BluetoothLeScanner();
    }
}

namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType
    {
        AllMatches = 1
    }

    public class ScanRecord : Java.Lang.Object
    {
        readonly Dictionary<string, byte[]> serviceData;

        internal ScanRecord(Dictionary<string, byte[]> serviceData)
        {
            this.serviceData = serviceData;
        }

        public byte[] GetServiceData(Android.OS.ParcelUuid serviceDataUuid) => serviceData.TryGetValue(serviceDataUuid.ToString(), out var data) ? data : null;
    }

    public class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, int rssi, ScanRecord record)
        {
            Device = device;
            Rssi = rssi;
            ScanRecord = record;
        }

        public BluetoothDevice Device { get; }
        public int Rssi { get; }
        public ScanRecord ScanRecord { get; }
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
        }
    }

    public class BluetoothLeScanner : Java.Lang.Object
    {
        static readonly List<ScanCallback> scans = new List<ScanCallback>();

        /// <summary>
        /// Callbacks go into one static list shared by every scanner and only see advertisements
        /// injected through Advertise; unlike Android, no permission is checked.
        /// </summary>
        public void StartScan(ScanCallback callback)
        {
            lock (scans)
                scans.Add(callback);
        }

        public void StopScan(ScanCallback callback)
        {
            lock (scans)
                scans.Remove(callback);
        }

        // An advertisement the phone hears: service data of one service uuid, sent by a device at the given signal strength
        public static void Advertise(string address, int rssi, Android.OS.ParcelUuid service, byte[] data)
        {
            var result = new ScanResult(new BluetoothDevice(address), rssi, new ScanRecord(new Dictionary<string, byte[]> { { service.ToString(), data } }));
            List<ScanCallback> targets;
            lock (scans)
                targets = new List<ScanCallback>(scans);
            foreach (var callback in targets)
                callback.OnScanResult(ScanCallbackType.AllMatches, result);
        }
    }
}

namespace Android.OS
{
    public sealed class ParcelUuid : Java.Lang.Object
    {
        readonly Guid uuid;

        ParcelUuid(Guid uuid)
        {
            this.uuid = uuid;
        }

        public static ParcelUuid FromString(string uuid) => new ParcelUuid(Guid.Parse(uuid));

        public override string ToString() => uuid.ToString();
    }
}
