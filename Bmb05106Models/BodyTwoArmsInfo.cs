/*
 * Carries the four personal fields plus one code covering both arms together.
 */
namespace Bmb05106Models
{
    public class BodyTwoArmsInfo
    {
        public uint Age { get; set; }
        public uint HeightCm { get; set; }
        public uint Sex { get; set; }
        public double WeightKg { get; set; }
        public uint ZTwoArmsEnCode { get; set; }
    }
}
