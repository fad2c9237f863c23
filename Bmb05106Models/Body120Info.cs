/*
 * Holds age, height, sex and weight, plus five codes for the left body, both arms and both legs,
 * as plain settable properties with no checks.
 */
using System;

namespace Bmb05106Models
{
    /// <summary>
    /// Lets .NET runtime serialization write and read instances.
    /// </summary>
    [Serializable]
    public class Body120Info
    {
        public uint Age { get; set; }
        public uint HeightCm { get; set; }
        public uint Sex { get; set; }
        public float WeightKg { get; set; }
        public uint ZLeftBodyEnCode { get; set; }
        public uint ZLeftArmEnCode { get; set; }
        public uint ZLeftLegEnCode { get; set; }
        public uint ZRightArmEnCode { get; set; }
        public uint ZRightLegEnCode { get; set; }
    }
}
