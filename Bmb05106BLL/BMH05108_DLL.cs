/*
 * Field-only classes that group one subject's inputs and the results of whole-body, two-leg and
 * two-arm analyses. Each result class carries an errorType beside its composition data, and the
 * two-leg and two-arm results share the same shape.
 */
using System.Runtime.CompilerServices;

namespace Bmb05106BLL
{
    #region BMH05108 自定义结构体和类
    public class Bmh05108BodyInfo
    {
        public string id;
        public bool sportsman;
        public int sex;
        public int height;
        public int age;
        public int weight;
        /// <summary>
        /// Impedance is kept for two frequencies, 20 kHz and 100 kHz, next to a single integer
        /// impedance field.
        /// </summary>
        public BhBodyImpedance z20kHz;
        public BhBodyImpedance z100kHz;
        public int impedance;
    }

    public class BMH05108_Body270
    {
        public Bh1ErrorType errorType;
        public BhBodyComposition2X0 bhBodyComposition2X0;
        public BhSuggestion bhSuggestion;
        public BhBodySegment bhBodySegment;
        public BhBodySegment8 fatLevel;
        public BhBodySegment8 muscleLevel;
        /// <summary>
        /// The first three balance bytes compare arms, legs, and arms against legs. The Fat fields
        /// repeat the same three pairings.
        /// </summary>
        public byte balanceArmsLevel;
        public byte balanceLegsLevel;
        public byte balanceArmLegLevel;
        public byte balanceFatArmsLevel;
        public byte balanceFatLegsLevel;
        public byte balanceFatArmLegLevel;
    }

    public class BMH05108_TwoLegs
    {
        public Bh1ErrorType errorType;
        public BhBodyComposition140 bhBodyComposition140;

    }


    public class BMH05108_TwoArms
    {
        public Bh1ErrorType errorType;
        public BhBodyComposition140 bhBodyComposition140;
    }
    #endregion


}
