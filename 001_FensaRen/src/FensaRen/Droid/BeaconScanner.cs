using System;
using System.Collections.Generic;
using System.Linq;

using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;

using gem2go.data;

namespace FensaRen.Droid
{
    /// <summary>
    /// Scans for Eddystone beacons over Bluetooth LE. UID frames give the instance id and the distance
    /// (from the calibrated transmit power and the received signal), TLM frames the battery voltage.
    /// </summary>
    public class BeaconScanner : ScanCallback
    {
        static readonly ParcelUuid eddystoneService = ParcelUuid.FromString("0000feaa-0000-1000-8000-00805f9b34fb");

        readonly Context context;
        readonly Dictionary<string, Beacon> beacons = new Dictionary<string, Beacon>();
        readonly Dictionary<string, float> voltages = new Dictionary<string, float>();
        readonly Dictionary<string, string> addresses = new Dictionary<string, string>();
        BluetoothLeScanner scanner;

        public bool isRunning { get; private set; }

        public BeaconScanner(Context context)
        {
            this.context = context;
        }

        public void StartScanning()
        {
            var adapter = ((BluetoothManager)context.GetSystemService(Context.BluetoothService))?.Adapter;
            if (isRunning || adapter == null || !adapter.IsEnabled)
                return;
            scanner = adapter.BluetoothLeScanner;
            scanner.StartScan(this);
            isRunning = true;
        }

        public void StopScanning()
        {
            if (!isRunning)
                return;
            scanner.StopScan(this);
            isRunning = false;
        }

        public Dictionary<string, Beacon> GetBeaconList()
        {
            lock (beacons)
                return beacons.ToDictionary(b => b.Key, b => b.Value);
        }

        public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
            var data = result.ScanRecord?.GetServiceData(eddystoneService);
            if (data == null || data.Length < 4)
                return;
            var address = result.Device.Address;

            lock (beacons)
            {
                if (data[0] == 0x20)
                {
                    // TLM frame: battery voltage in millivolts, big endian.
                    voltages[address] = (data[2] << 8) | data[3];
                    foreach (var b in beacons.Values.Where(b => addresses[b.Id] == address))
                        b.Voltage = voltages[address];
                }
                else if (data[0] == 0x00 && data.Length >= 18)
                {
                    // UID frame: transmit power at 0 m, 10 bytes namespace, 6 bytes instance.
                    var id = BitConverter.ToString(data, 12, 6).Replace("-", "").ToLower();
                    // 41 dB is the loss over the first metre; free space halves the signal per doubling of distance.
                    var distance = Math.Pow(10, (((sbyte)data[1] - 41) - result.Rssi) / 20.0);
                    float voltage;
                    voltages.TryGetValue(address, out voltage);
                    addresses[id] = address;
                    beacons[id] = new Beacon() { Id = id, Distance = distance, LastSeen = DateTime.Now, Voltage = voltage };
                }
            }
        }
    }
}
