/*
 * Holds a fixed set of named float and short values, each a property over a private field with no
 * logic, validation or derivation between them. The constructor assigns nothing, so every value
 * reads 0 until a caller sets it. Unlike the patient-info, readings and version classes beside it,
 * it overrides neither Equals nor GetHashCode and defines no == operator, so two instances compare
 * by reference even when every value matches. The ComVisible(false) attribute keeps the class out
 * of COM, and callers reach it through IVitalTwlTpiResults.
 */
using System.Runtime.InteropServices;

#region ReSharper Generated

// ReSharper disable CheckNamespace
// ReSharper disable ArrangeThisQualifier
// ReSharper disable ConvertToUsingDeclaration
// ReSharper disable PartialTypeWithSinglePart
// ReSharper disable UnusedType.Global
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedType.Global
// ReSharper disable EmptyNamespace
// ReSharper disable StyleCop.SA1300
// ReSharper disable StyleCop.SA1306
// ReSharper disable StyleCop.SA1402
// ReSharper disable StyleCop.SA1623
// ReSharper disable StyleCop.SA1649
// ReSharper disable UnusedParameter.Local
// ReSharper disable JoinDeclarationAndInitializer
// ReSharper disable PossibleNullReferenceException
// ReSharper disable IdentifierTypo
// ReSharper disable AccessToDisposedClosure
// ReSharper disable GrammarMistakeInComment
// ReSharper disable RedundantStringFormatCall
// ReSharper disable RedundantNameQualifier
// ReSharper disable StyleCop.SA1649

#endregion

namespace RALBEREN.EvmeFen.Parser
{
    #region VitalTwlTpiResults

    [ComVisible(false)]
    
    internal class VitalTwlTpiResults : IVitalTwlTpiResults
    {
        #region Constructors

        public VitalTwlTpiResults()
        {
        }
        #endregion

        #region Properties

        #region TpiThirtyDayMortality

        /// <summary>
        /// The eight Tpi-prefixed values are not computed from the other properties anywhere in
        /// this class. Each holds whatever was last assigned.
        /// </summary>
        private float _tpiThirtyDayMortality;

        /// <summary>
        /// float keeps about seven significant digits, so a double assigned through a cast is
        /// rounded. NaN, infinities and negative values are stored as given.
        /// </summary>
        public float TpiThirtyDayMortality
        {
            get => this._tpiThirtyDayMortality;
            set => this._tpiThirtyDayMortality = value;
        }

        #endregion

        #region TpiThirtyDayMortalityWithThrombolysis

        private float _tpiThirtyDayMortalityWithThrombolysis;

        public float TpiThirtyDayMortalityWithThrombolysis
        {
            get => this._tpiThirtyDayMortalityWithThrombolysis;
            set => this._tpiThirtyDayMortalityWithThrombolysis = value;
        }

        #endregion

        #region TpiOneYearMortality

        private float _tpiOneYearMortality;

        public float TpiOneYearMortality
        {
            get => this._tpiOneYearMortality;
            set => this._tpiOneYearMortality = value;
        }

        #endregion

        #region TpiOneYearMortalityWithThrombolysis

        private float _tpiOneYearMortalityWithThrombolysis;

        public float TpiOneYearMortalityWithThrombolysis
        {
            get => this._tpiOneYearMortalityWithThrombolysis;
            set => this._tpiOneYearMortalityWithThrombolysis = value;
        }

        #endregion

        #region Tpi48HourCardiacArrest

        private float _tpi48HourCardiacArrest;

        public float Tpi48HourCardiacArrest
        {
            get => this._tpi48HourCardiacArrest;
            set => this._tpi48HourCardiacArrest = value;
        }

        #endregion

        #region Tpi48HourCardiacArrestWithThrombolysis

        private float _tpi48HourCardiacArrestWithThrombolysis;

        public float Tpi48HourCardiacArrestWithThrombolysis
        {
            get => this._tpi48HourCardiacArrestWithThrombolysis;
            set => this._tpi48HourCardiacArrestWithThrombolysis = value;
        }

        #endregion

        #region TpiIntracranialHemorrhage

        private float _tpiIntracranialHemorrhage;

        public float TpiIntracranialHemorrhage
        {
            get => this._tpiIntracranialHemorrhage;
            set => this._tpiIntracranialHemorrhage = value;
        }

        #endregion

        #region TpiMajorBleed

        private float _tpiMajorBleed;

        public float TpiMajorBleed
        {
            get => this._tpiMajorBleed;
            set => this._tpiMajorBleed = value;
        }

        #endregion

        #region ThirtyDayIntercept

        /// <summary>
        /// The intercepts are single floats like the Tpi values. Nothing here combines them with
        /// the per-factor fields that follow.
        /// </summary>
        private float _thirtyDayIntercept;

        public float ThirtyDayIntercept
        {
            get => this._thirtyDayIntercept;
            set => this._thirtyDayIntercept = value;
        }

        #endregion

        #region ThirtyDayAge

        /// <summary>
        /// short holds -32768 to 32767, and a wider integer needs an explicit cast that wraps
        /// silently when unchecked. Example: (short)40000 stores -25536.
        /// </summary>
        private short _thirtyDayAge;

        public short ThirtyDayAge
        {
            get => this._thirtyDayAge;
            set => this._thirtyDayAge = value;
        }

        #endregion

        #region ThirtyDaySbp

        private short _thirtyDaySbp;

        public short ThirtyDaySbp
        {
            get => this._thirtyDaySbp;
            set => this._thirtyDaySbp = value;
        }

        #endregion

        #region ThirtyDayHistoryOfDiabetes

        /// <summary>
        /// The type does not limit this to a flag: any short value is kept exactly as assigned.
        /// </summary>
        private short _thirtyDayHistoryOfDiabetes;

        public short ThirtyDayHistoryOfDiabetes
        {
            get => this._thirtyDayHistoryOfDiabetes;
            set => this._thirtyDayHistoryOfDiabetes = value;
        }

        #endregion

        #region ThirtyDayHeartRate

        private short _thirtyDayHeartRate;

        public short ThirtyDayHeartRate
        {
            get => this._thirtyDayHeartRate;
            set => this._thirtyDayHeartRate = value;
        }

        #endregion

        #region ThirtyDayMiSize

        /// <summary>
        /// ThirtyDayMiSize is a float while most neighbouring thirty-day values are shorts. Code
        /// that reads or writes these fields must use each field's own type.
        /// </summary>
        private float _thirtyDayMiSize;

        public float ThirtyDayMiSize
        {
            get => this._thirtyDayMiSize;
            set => this._thirtyDayMiSize = value;
        }

        #endregion

        #region ThirtyDayQWave

        private short _thirtyDayQWave;

        public short ThirtyDayQWave
        {
            get => this._thirtyDayQWave;
            set => this._thirtyDayQWave = value;
        }

        #endregion

        #region ThirtyDayAmiLocation

        private short _thirtyDayAmiLocation;

        /// <summary>
        /// ThirtyDayAmiLocation is separate from InferiorAmi, AnteriorAmi, PosteriorAmi and
        /// OneYearAnteriorAmi. Setting one never changes another.
        /// </summary>
        public short ThirtyDayAmiLocation
        {
            get => this._thirtyDayAmiLocation;
            set => this._thirtyDayAmiLocation = value;
        }

        #endregion

        #region ThirtyDayRbbb

        private short _thirtyDayRbbb;

        /// <summary>
        /// ThirtyDayRbbb, OneYearRbbb and Rbbb are three independent fields. Each must be assigned
        /// on its own.
        /// </summary>
        public short ThirtyDayRbbb
        {
            get => this._thirtyDayRbbb;
            set => this._thirtyDayRbbb = value;
        }

        #endregion

        #region ThirtyDayCpEcg

        private float _thirtyDayCpEcg;

        public float ThirtyDayCpEcg
        {
            get => this._thirtyDayCpEcg;
            set => this._thirtyDayCpEcg = value;
        }

        #endregion

        #region ThirtyDayEarly

        private float _thirtyDayEarly;

        public float ThirtyDayEarly
        {
            get => this._thirtyDayEarly;
            set => this._thirtyDayEarly = value;
        }

        #endregion

        #region ThirtyDayEarlyIndex

        private float _thirtyDayEarlyIndex;

        public float ThirtyDayEarlyIndex
        {
            get => this._thirtyDayEarlyIndex;
            set => this._thirtyDayEarlyIndex = value;
        }

        #endregion

        #region InferiorAmi

        private short _inferiorAmi;

        /// <summary>
        /// These location values are plain shorts, and nothing enforces that only one of them is
        /// non-zero.
        /// </summary>
        public short InferiorAmi
        {
            get => this._inferiorAmi;
            set => this._inferiorAmi = value;
        }

        #endregion

        #region AnteriorAmi

        private short _anteriorAmi;

        public short AnteriorAmi
        {
            get => this._anteriorAmi;
            set => this._anteriorAmi = value;
        }

        #endregion

        #region PosteriorAmi

        private short _posteriorAmi;

        public short PosteriorAmi
        {
            get => this._posteriorAmi;
            set => this._posteriorAmi = value;
        }

        #endregion

        #region AbnormalQWaveCount

        private short _abnormalQWaveCount;

        /// <summary>
        /// A count stored as a short. Negative values are not rejected.
        /// </summary>
        public short AbnormalQWaveCount
        {
            get => this._abnormalQWaveCount;
            set => this._abnormalQWaveCount = value;
        }

        #endregion

        #region OneYearIntercept

        private float _oneYearIntercept;

        public float OneYearIntercept
        {
            get => this._oneYearIntercept;
            set => this._oneYearIntercept = value;
        }

        #endregion

        #region OneYearAge

        private short _oneYearAge;

        /// <summary>
        /// OneYearAge is separate from ThirtyDayAge, CardiacArrestAge, IntercranialHemorrhageAge
        /// and MajorBleedAge. VitalTwlPatientInfo.Age is a long, so copying it here needs a cast
        /// that wraps above 32767.
        /// </summary>
        public short OneYearAge
        {
            get => this._oneYearAge;
            set => this._oneYearAge = value;
        }

        #endregion

        #region OneYearHeartRate

        private short _oneYearHeartRate;

        public short OneYearHeartRate
        {
            get => this._oneYearHeartRate;
            set => this._oneYearHeartRate = value;
        }

        #endregion

        #region OneYearQWave

        private short _oneYearQWave;

        public short OneYearQWave
        {
            get => this._oneYearQWave;
            set => this._oneYearQWave = value;
        }

        #endregion

        #region OneYearAnteriorAmi

        private short _oneYearAnteriorAmi;

        public short OneYearAnteriorAmi
        {
            get => this._oneYearAnteriorAmi;
            set => this._oneYearAnteriorAmi = value;
        }

        #endregion

        #region OneYearRbbb

        private short _oneYearRbbb;

        public short OneYearRbbb
        {
            get => this._oneYearRbbb;
            set => this._oneYearRbbb = value;
        }

        #endregion

        #region CardiacArrestAge

        private float _cardiacArrestAge;

        /// <summary>
        /// Unlike the other ages, this one is a float. Casting it to short truncates toward zero,
        /// so 64.9f becomes 64.
        /// </summary>
        public float CardiacArrestAge
        {
            get => this._cardiacArrestAge;
            set => this._cardiacArrestAge = value;
        }

        #endregion

        #region CardiacArrestSystolic

        private short _cardiacArrestSystolic;

        /// <summary>
        /// The systolic values here, ThirtyDaySbp and MajorBleedSystolicBloodPressure are all
        /// shorts, but they are stored independently of one another.
        /// </summary>
        public short CardiacArrestSystolic
        {
            get => this._cardiacArrestSystolic;
            set => this._cardiacArrestSystolic = value;
        }

        #endregion

        #region CardiacArrestMiSize

        private float _cardiacArrestMiSize;

        public float CardiacArrestMiSize
        {
            get => this._cardiacArrestMiSize;
            set => this._cardiacArrestMiSize = value;
        }

        #endregion

        #region CardiacArrestStecp

        private float _cardiacArrestStecp;

        public float CardiacArrestStecp
        {
            get => this._cardiacArrestStecp;
            set => this._cardiacArrestStecp = value;
        }

        #endregion

        #region CardiacArrestQt

        private float _cardiacArrestQt;

        public float CardiacArrestQt
        {
            get => this._cardiacArrestQt;
            set => this._cardiacArrestQt = value;
        }

        #endregion

        #region TimeEcg

        private float _timeEcg;

        /// <summary>
        /// A plain float. No unit or range is applied by this class.
        /// </summary>
        public float TimeEcg
        {
            get => this._timeEcg;
            set => this._timeEcg = value;
        }

        #endregion

        #region IntercranialHemorrhageAge

        private short _intercranialHemorrhageAge;

        /// <summary>
        /// The property is spelled "Intercranial" while TpiIntracranialHemorrhage is spelled
        /// "Intracranial". A search for related members needs both spellings.
        /// </summary>
        public short IntercranialHemorrhageAge
        {
            get => this._intercranialHemorrhageAge;
            set => this._intercranialHemorrhageAge = value;
        }

        #endregion

        #region ExcessBloodPressure

        private float _excessBloodPressure;

        public float ExcessBloodPressure
        {
            get => this._excessBloodPressure;
            set => this._excessBloodPressure = value;
        }

        #endregion

        #region MajorBleedAge

        private short _majorBleedAge;

        public short MajorBleedAge
        {
            get => this._majorBleedAge;
            set => this._majorBleedAge = value;
        }

        #endregion

        #region MajorBleedGenderMale

        private short _majorBleedGenderMale;

        /// <summary>
        /// This short is not linked to the Gender enum on VitalTwlPatientInfo. Nothing keeps the
        /// two in step.
        /// </summary>
        public short MajorBleedGenderMale
        {
            get => this._majorBleedGenderMale;
            set => this._majorBleedGenderMale = value;
        }

        #endregion

        #region MajorBleedHistoryOfHypertension

        private short _majorBleedHistoryOfHypertension;

        public short MajorBleedHistoryOfHypertension
        {
            get => this._majorBleedHistoryOfHypertension;
            set => this._majorBleedHistoryOfHypertension = value;
        }

        #endregion

        #region MajorBleedSystolicBloodPressure

        private short _majorBleedSystolicBloodPressure;

        public short MajorBleedSystolicBloodPressure
        {
            get => this._majorBleedSystolicBloodPressure;
            set => this._majorBleedSystolicBloodPressure = value;
        }

        #endregion

        #region MajorBleedHeartRate

        private float _majorBleedHeartRate;

        /// <summary>
        /// This heart rate is a float, while ThirtyDayHeartRate and OneYearHeartRate are shorts. A
        /// float-to-short cast truncates, so 71.8f becomes 71.
        /// </summary>
        public float MajorBleedHeartRate
        {
            get => this._majorBleedHeartRate;
            set => this._majorBleedHeartRate = value;
        }

        #endregion

        #region MajorBleedDoseAdjustment

        private float _majorBleedDoseAdjustment;

        /// <summary>
        /// MajorBleedDoseAdjustment and MajorBleedGenderDose are floats and are not derived from
        /// MajorBleedGenderMale or any other field.
        /// </summary>
        public float MajorBleedDoseAdjustment
        {
            get => this._majorBleedDoseAdjustment;
            set => this._majorBleedDoseAdjustment = value;
        }

        #endregion

        #region MajorBleedGenderDose

        private float _majorBleedGenderDose;

        public float MajorBleedGenderDose
        {
            get => this._majorBleedGenderDose;
            set => this._majorBleedGenderDose = value;
        }

        #endregion

        #region Lvh

        private short _lvh;

        /// <summary>
        /// Lvh, Pacemaker, Lbbb, Rbbb, EarlyRepol and Pericarditis are independent shorts. None of
        /// them is checked against the others.
        /// </summary>
        public short Lvh
        {
            get => this._lvh;
            set => this._lvh = value;
        }

        #endregion

        #region Pacemaker

        private short _pacemaker;

        public short Pacemaker
        {
            get => this._pacemaker;
            set => this._pacemaker = value;
        }

        #endregion

        #region Lbbb

        private short _lbbb;

        public short Lbbb
        {
            get => this._lbbb;
            set => this._lbbb = value;
        }

        #endregion

        #region Rbbb

        private short _rbbb;

        public short Rbbb
        {
            get => this._rbbb;
            set => this._rbbb = value;
        }

        #endregion

        #region EarlyRepol

        private short _earlyRepol;

        public short EarlyRepol
        {
            get => this._earlyRepol;
            set => this._earlyRepol = value;
        }

        #endregion

        #region Pericarditis

        private short _pericarditis;

        public short Pericarditis
        {
            get => this._pericarditis;
            set => this._pericarditis = value;
        }

        #endregion

        #region Error1

        private short _error1;

        /// <summary>
        /// Error1 and Error2 are stored like every other value. The class itself never reads them
        /// or sets them.
        /// </summary>
        public short Error1
        {
            get => this._error1;
            set => this._error1 = value;
        }

        #endregion

        #region Error2

        private short _error2;

        public short Error2
        {
            get => this._error2;
            set => this._error2 = value;
        }

        #endregion

        #endregion


    }

    #endregion
}
