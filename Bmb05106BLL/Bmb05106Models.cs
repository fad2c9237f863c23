using System;
using System.Runtime.InteropServices;

namespace Bmb05106BLL
{
    /// <summary>
    /// 体重状态
    /// </summary>
    public enum WeightStatusEnum
    {
        /// <summary>
        /// Values start at 1, so NoLoad through OverLoad are 2 to 7. Inserting a member here shifts
        /// every later value in this run.
        /// </summary>
        Null = 1,      // 空重
        NoLoad,        // 空载
        Loading,       // 正在载入
        LoadOk,        // 体重数据有效
        LoadFix,       // 修正平衡
        LoadDown,      // 减重
        OverLoad,      // 超载

        /// <summary>
        /// The calibration run restarts at 0xC0, so Cal1 through CalFail are 0xC1 to 0xC6 and stay
        /// clear of the weighing states above.
        /// </summary>
        Cal0 = 0xC0,   // 校准状态
        Cal1,          // 零点校准完成
        Cal2,          // 量程校准完成
        Cal3,          // 锰铜丝校准完成
        CalCheck,      // 忙碌检测
        CalPass,       // 检测通过
        CalFail        // 检测失败
    }

    /// <summary>
    /// 去皮
    /// </summary>
    public enum Tare
    {
        NotTare = 0,   // 非去皮
        Tare = 1       // 去皮
    }

    /// <summary>
    /// 体重模式
    /// </summary>
    public enum WeightModes
    {
        None = 0x00,        // None
        Normal = 0x01,      // 测量 / 取消
        Tare = 0x02,        // 去皮
        Calibration = 0x03  // 校准
    }

    /// <summary>
    /// 体重状态
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WeightStatus
    {
        public WeightStatusEnum status;  // 体重状态
        public Tare tare;                // 去皮
        public Double stableWeightKg;    // 体重稳定值
        public Double currentWeightKg;   // 当前测量体重值
        public Double weightKgAdc;       // 原始体重值
    }

    /// <summary>
    /// 导抗种类
    /// </summary>
    public enum ImpedanceType
    {
        Null = 0,
        RawImpedance,     // ADC 归一化阻抗
        BhImpedance,      // BH 标准阻抗
        AdcImpedance      // 原始 ADC 阻抗
    }

    /// <summary>
    /// 导抗模式
    /// </summary>
    public enum ImpedanceModes
    {
        Null = 0,
        Body270,
        TwoLegs,
        TwoArms
    }

    /// <summary>
    /// 导抗频率
    /// </summary>
    public enum ImpedanceFreq
    {
        Null = 0,
        Fre5kHz,
        Fre10kHz,
        Fre20kHz,
        Fre25kHz,
        Fre50kHz,
        Fre100kHz,
        Fre200kHz,
        Fre250kHz,
        Fre500kHz
    }

    /// <summary>
    /// 导抗状态机
    /// </summary>
    public enum ImpedanceStatusEnum
    {
        Null = 0, 
        CheckElectrode,           // 电极状态检测
        Measure,       // 阻抗测量中
        Success,       // 阻抗测量成功
        ErrorRange,    // 数据异常
        ErrorRepeat,   // 重复错误
        UserExit       // 客户回退
    };

    /// <summary>
    /// 阻抗状态
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImpedanceStatus
    {
        /// <summary>
        /// The two tx fields come before status. Any reader must map the first 8 bytes to txImMode
        /// and txImFreq.
        /// </summary>
        public ImpedanceModes txImMode;
        public ImpedanceFreq txImFreq;
        public ImpedanceStatusEnum status;
        public ImpedanceFreq freq;
        public ImpedanceType type;
        public UInt32 phase;      // 5kHz 最小相位
        public UInt32 rightArm;   // 右臂
        public UInt32 leftArm;    // 左臂
        public UInt32 trunk;      // 躯干
        public UInt32 rightLeg;   // 右腿
        public UInt32 leftLeg;    // 左腿
        public UInt32 twoLegs;    // 两腿运动
        public UInt32 twoArms;    // 两臂运动
    }

    /// <summary>
    /// 人群类型 1~9
    /// </summary>
    public enum Bh1BodyType
    {
        BODY_TYPE_THIN = 1,           // betashape model + segment error ; sub type 5
        BODY_TYPE_THIN_MUSCLE,        // betashape model + segment error ; sub type 6
        BODY_TYPE_MUSCULAR,           // betashape model + segment error ; sub type 7
        BODY_TYPE_OBESE_FAT,          // betashape model + segment error ; sub type 1
        BODY_TYPE_FAT_MUSCLE,         // betashape model + segment error ; sub type 2
        BODY_TYPE_MUSCLE_FAT,         // betashape model + segment error ; sub type 3
        BODY_TYPE_LACK_EXERCISE,      // betashape model + segment error ; sub type 4
        BODY_TYPE_STANDARD,           // betashape model
        BODY_TYPE_STANDARD_MUSCLE,    // betashape model
    }

    /// <summary>
    /// 阻抗错误类型
    /// </summary>
    public enum Bh1ErrorType
    {
        ERROR_TYPE_NONE = 0,
        ERROR_TYPE_AGE = 1,           // ERROR: AGE (PEOPLE_AGE(US) < 10, US >= 70) (3-79)
        ERROR_TYPE_HEIGHT = 2,        // ERROR: HEIGHT (3-250)
        ERROR_TYPE_WEIGHT = 3,        // ERROR: WEIGHT (2~350)
        ERROR_TYPE_SEX = 4,           // ERROR: Sex
        ERROR_TYPE_PEOPLE_TYPE = 5,   // ERROR: PEOPLE_TYPE
        ERROR_TYPE_Z_TWO_LEGS = 6,    // ERROR: Z200k two legs
        ERROR_TYPE_Z_TWO_ARMS = 7,    // ERROR: Z200K two arms
        ERROR_TYPE_Z_LEFT_BODY = 8,   // ERROR: Z200K left body
        ERROR_TYPE_Z_LEFT_ARM = 9,    // ERROR: Z200K left arm
        ERROR_TYPE_Z_RIGHT_ARM = 10,  // ERROR: Z200K right arm
        ERROR_TYPE_Z_LEFT_LEG = 11,   // ERROR: Z200K left leg
        ERROR_TYPE_Z_RIGHT_LEG = 12,  // ERROR: Z200K right leg
        ERROR_TYPE_Z_TRUNK = 13,      // ERROR: Z200K trunk
    };

    /// <summary>
    /// 人体阻抗
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BhBodyImpedance
    {
        public UInt32 rightArm;  // 右臂 @ 5kHz
        public UInt32 leftArm;   // 左臂
        public UInt32 trunk;     // 躯干
        public UInt32 rightLeg;  // 右腿
        public UInt32 leftLeg;   // 左腿
    }

    /// <summary>
    /// 各部位数据
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Segment
    {
        public UInt16 rightArm;
        public UInt16 leftArm;
        public UInt16 trunk;
        public UInt16 rightLeg;
        public UInt16 leftLeg;
    }

    /// <summary>
    /// 身体部位
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BhBodySegment8
    {
        public Int32 rightArm, leftArm, trunk;
        public Int32 rightLeg, leftLeg;
    }

    /// <summary>
    /// 人体成分分析
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BhBodyComposition140
    {
        public UInt16 bodyFatKg;
        public UInt16 bodyFatRate;
        /// <summary>
        /// This is only 1 byte wide, unlike its UInt16 neighbours, so the offsets that follow are
        /// odd.
        /// </summary>
        public Byte bodyFatRate0;
        public UInt16 bodyFatRate1;
        public UInt16 bodyFatRate2;
        public UInt16 bodyFatRate3;
        public UInt16 bmi;
        public Byte bmi0;
        public Byte bmi1;
        public UInt16 bmi2;
        public UInt16 bmr;
        public UInt16 bmr0;
        public Byte bodyAge;
        public UInt16 bodyFatFreeMassKg;
        public UInt16 bodyFatSubCutKg;
        public UInt16 bodyFatSubCutRate;
        public Byte bodyFatSubCutRate0;
        public UInt16 bodyFatSubCutRate1;
        public Byte bodyScore;
        public Byte bodyType;
        public Byte boneKg;
        public Byte boneKg0;
        public Byte boneKg1;
        public UInt16 idealWeightKg;
        public UInt16 waterRate;
        public UInt16 waterRate0;
        public UInt16 waterRate1;
        public Byte vfal;
        public Byte vfal0;
        public Byte vfal1;
        public UInt16 skeletalMuscleKg;
        public Byte skeletalMuscleKg0;
        public UInt16 skeletalMuscleKg1;
        public UInt16 proteinRate;
        public Byte proteinRate0;
        public Byte proteinRate1;
        public UInt16 muscleRate;
        public UInt16 muscleKg;
        public UInt16 muscleKg0;
        public UInt16 muscleKg1;
        public UInt16 walking;
        public UInt16 golf;
        public UInt16 gateBall;
        public UInt16 tennisBicycleBasketball;
        public UInt16 squashRacketBallTaeKWonDoOrientalFencing;
        public UInt16 mountainClimbing;
        public UInt16 swimAerobicJoggingFootballRopeJumping;
        public UInt16 badmintonTableTennis;
    }

    /// <summary>
    /// 体成分结果
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BhBodyComposition2X0
    {
        public UInt16 weightKg;                 // 有效负载
        /// <summary>
        /// Standard0 is the lower bound and Standard1 the upper bound. The same pairing is used for
        /// every group below.
        /// </summary>
        public UInt16 weightKgStandard0;        // 标准区间下限
        public UInt16 weightKgStandard1;        // 标准区间上限

        public UInt16 waterKg;                  // 身体水分总量
        public UInt16 waterKgStandard0;
        public UInt16 waterKgStandard1;

        public UInt16 bodyFatKg;                // 体脂肪量
        public UInt16 bodyFatKgStandard0;
        public UInt16 bodyFatKgStandard1;

        public UInt16 proteinKg;                // 蛋白质
        public UInt16 proteinKgStandard0;
        public UInt16 proteinKgStandard1;

        public UInt16 mineralKg;                // 矿物质
        public UInt16 mineralKgStandard0;
        public UInt16 mineralKgStandard1;

        public UInt16 fatFreeMassKg;            // 去脂体重
        public UInt16 fatFreeMassKgStandard0;
        public UInt16 fatFreeMassKgStandard1;

        public UInt16 muscleKg;                 // 肌肉量
        public UInt16 muscleKgStandard0;
        public UInt16 muscleKgStandard1;

        public UInt16 boneKg;                   // 骨矿物质量
        public UInt16 boneKgStandard0;
        public UInt16 boneKgStandard1;

        public UInt16 skeletalMuscleKg;         // SMD 骨骼肌量
        public UInt16 skeletalMuscleKgStandard0;
        public UInt16 skeletalMuscleKgStandard1;

        public UInt16 waterKgIcw;               // 细胞内液量
        public UInt16 waterKgIcwStandard0;
        public UInt16 waterKgIcwStandard1;

        public UInt16 waterKgEcw;               // 细胞外液量
        public UInt16 waterKgEcwStandard0;
        public UInt16 waterKgEcwStandard1;

        public UInt16 cellMassKg;               // 全身细胞质量
        public UInt16 cellMassKgStandard0;
        public UInt16 cellMassKgStandard1;

        public UInt16 fatSubCutKg;              // Lipid quantity of subcutaneous area
    }

    /// <summary>
    /// 身体成分模型
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BhBodySegment
    {
        public Segment bodyFatKg;       // 脂肪量
        public Segment bodyFatRate;     // 脂肪率
        public Segment muscleKg;        // 肌肉量
        public Segment muscleRate;      // 肌肉率
    }

    /// <summary>
    /// 健康评估建议
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BhSuggestion
    {
        public Byte bodyScore;
        public Byte bodyAge;
        /// <summary>
        /// This holds one byte. A Bh1BodyType value from 1 to 9 fits in it.
        /// </summary>
        public Byte bodyType;
        public Byte smi;                      // (BodyFatKg + SkeletalMuscleKg) / (PeopleHeight * PeopleHeight) * 100 * 100
        public Byte whr;
        public Byte whrStandard0;
        public Byte whrStandard1;
        public Byte vfal;
        public Byte vfalStandard0;
        public Byte vfalStandard1;
        public UInt16 obesityRate;
        public UInt16 obesityRateStandard0;
        public UInt16 obesityRateStandard1;

        public UInt16 bmi;
        public UInt16 bmiStandard0;
        public UInt16 bmiStandard1;

        public UInt16 bodyFatRate;
        public UInt16 bodyFatRateStandard0;
        public UInt16 bodyFatRateStandard1;

        public UInt16 bmr;
        public UInt16 bmrStandard0;
        public UInt16 bmrStandard1;

        public UInt16 dci;
        public UInt16 idealWeightKg;
        public UInt16 targetWeight;           // kg
        public UInt16 weightKgControl;        // kg  < 0 减体重
        public UInt16 muscleKgControl;        // kg  > 0 增肌肉
        public UInt16 bodyFatKgControl;       // kg  < 0 减脂肪
        public UInt16 fatSubCutRate;
        public UInt16 fatSubCutRateStandard0;
        public UInt16 fatSubCutRateStandard1;

        public UInt16 walking;
        public UInt16 golf;
        public UInt16 gateBall;
        public UInt16 tennisBicycleBasketball;
        public UInt16 squashRacketBallTaeKWonDoOrientalFencing;
        public UInt16 mountainClimbing;
        public UInt16 swimAerobicJoggingFootballRopeJumping;
        public UInt16 badmintonTableTennis;
    }

    /// <summary>
    /// 操作的结果
    /// </summary>
    public enum ComResultEnum
    {
        Pass = 0,
        Fail = 1,
        Timeout = 2
    }

}
