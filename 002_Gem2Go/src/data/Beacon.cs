using System;

namespace gem2go.data
{
    /// <summary>A beacon seen by the platform's beacon scanner.</summary>
    public class Beacon
    {
        public string Id { get; set; }
        public double Distance { get; set; }
        public DateTime LastSeen { get; set; }
        public float Voltage { get; set; }

        public void SetDistanceToMax()
        {
            Distance = double.MaxValue;
        }
    }
}
