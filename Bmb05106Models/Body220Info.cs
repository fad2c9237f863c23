/*
 * Has the same four personal fields as Body120Info, but ten segment codes: one each for both arms,
 * the trunk and both legs under both the 20Khz and 100Khz labels. It only stores values.
 */
namespace Bmb05106Models
{
    public class Body220Info
    {
        public uint Age { get; set; }
        public uint HeightCm { get; set; }
        public uint Sex { get; set; }
        public float WeightKg { get; set; }

        /// <summary>
        /// Any uint is accepted here, zero included, because no range check exists.
        /// </summary>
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
