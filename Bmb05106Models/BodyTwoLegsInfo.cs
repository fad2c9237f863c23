/*
 * Same shape as BodyTwoArmsInfo, but its single code covers both legs.
 */
namespace Bmb05106Models
{
    public class BodyTwoLegsInfo
    {
        public uint Age { get; set; }
        public uint HeightCm { get; set; }
        public uint Sex { get; set; }
        public double WeightKg { get; set; }
        public uint ZTwoLegsEnCode { get; set; }
    }
}
