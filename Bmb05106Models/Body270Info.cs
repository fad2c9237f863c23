/*
 * Follows the two-label layout of Body220Info but adds a string user id and a 50KHz phase value,
 * and stores weight as double rather than float. It holds data only.
 */
namespace Bmb05106Models
{
    public class Body270Info
    {
        /// <summary>
        /// Stays null unless a caller sets it, since no default is assigned.
        /// </summary>
        public string UserId { get; set; }

        public uint Age { get; set; }
        public uint HeightCm { get; set; }
        public uint Sex { get; set; }
        public double WeightKg { get; set; }
        public double Phase50KHz { get; set; }

        public uint Z20KhzRightArmEnCode { get; set; }
        public uint Z20KhzLeftArmEnCode { get; set; }
        public uint Z20KhzTrunkEnCode { get; set; }
        public uint Z20KhzRightLegEnCode { get; set; }
        public uint Z20KhzLeftLegEnCode { get; set; }
        public uint Z100KhzRightArmEnCode { get; set; }
        public uint Z100KhzLeftArmEnCode { get; set; }
        public uint Z100KhzTrunkEnCode { get; set; }
        public uint Z100KhzRightLegEnCode { get; set; }
        public uint Z100KhzLeftLegEnCode { get; set; }

    }
}
