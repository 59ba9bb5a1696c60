namespace RALBEREN.EvmeFen.Parser
{
  using System;
  using System.Globalization;

  /// <summary>
  /// Provides access to twelve lead data and parameters
  /// </summary>
  public interface IVitalTwl : IComparable<IData>, IEquatable<IData>, IVital, IEquatable<IVital>, ITimeInsensitiveEquatable<IVital>, IData
  {
    /// <summary>
    /// Gets or sets the code that identifies the device-specific extension for the
    /// twelve-lead file that contains the twelve lead data.
    /// A value of 255 will result in encoding as an untagged element. See documentation of <see
    /// cref="ResourceConstants.FileExtensionCodeTagId"/>.
    /// </summary>
    byte FileExtensionCode { get; set; }

    /// <summary>
    /// Gets or sets the version of twelve lead file
    /// </summary>
    IVitalTwlVersion Version { get; set; }

    /// <summary>
    /// Gets or sets the ECG sample data
    /// </summary>
    IVitalTwlEcgData Ecg { get; set; }

    /// <summary>
    /// Gets or sets the extended ECG sample data
    /// </summary>
    IVitalTwlEcgData ExtendedEcg { get; set; }

    /// <summary>
    /// Gets or sets some miscellaneous patient data
    /// </summary>
    IVitalTwlPatientData PatientData { get; set; }

    /// <summary>
    /// Gets or sets the patient metadata
    /// </summary>
    IVitalTwlPatientInfo PatientInfo { get; set; }

    /// <summary>
    /// Gets or sets the waveform measurement data for the floating measurement bars
    /// </summary>
    IVitalTwlMeasurementData Measurements { get; set; }

    /// <summary>
    /// Gets or sets ACI-TIPI patient information
    /// </summary>
    IVitalTwlAciPatientInfo AciPatientInfo { get; set; }

    /// <summary>
    /// Gets or sets ACI-TIPI results
    /// </summary>
    IVitalTwlAciTipiResults AciTipiResults { get; set; }

    /// <summary>
    /// Gets or sets TPI results
    /// </summary>
    IVitalTwlTpiResults TpiResults { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether twelve lead file is non-interpretive.
    /// This value is stored in the twelve lead metadata.
    /// </summary>
    bool IsNonInterpretive { get; set; }

    /// <summary>
    /// Gets or sets the printed form
    /// </summary>
    TwelveLeadPrintFormat PrintFormat { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to print the acquired 12-Lead measurements
    /// </summary>
    bool PrintMeasurements { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to print the acquired 12-Lead analysis
    /// </summary>
    bool PrintAnalysis { get; set; }

    /// <summary>
    /// Gets the twelve-lead acquisition type
    /// </summary>
    TwelveLeadAcquisitionType AcquisitionType { get; }

    /// <summary>
    /// Gets or sets the twelve lead image from older E-series monitors.
    /// </summary>
    [Obsolete]
    byte[] TwelveLeadImage { get; set; }
  }

  /// <summary>
  /// Provides access to a version
  /// </summary>
  public interface IVitalTwlVersion
  {
    /// <summary>
    /// Gets or sets the twelve lead version
    /// </summary>
    byte Version { get; set; }
  }

  /// <summary>
  /// Provides access to ACI-TIPI patient information
  /// </summary>
  public interface IVitalTwlAciPatientInfo
  {
    /// <summary>
    /// Gets or sets the ACI-TIPI ID
    /// </summary>
    string Id { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI patient's age
    /// </summary>
    short Age { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI patient's gender
    /// </summary>
    byte Gender { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI patient's chest pain primary indication
    /// </summary>
    byte ChestPainPrimary { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI patient's chest pain secondary indication
    /// </summary>
    byte ChestPainSecondary { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI patient's chest pain indication
    /// </summary>
    byte ChestPain { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI patient's heart rate
    /// </summary>
    short HeartRate { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI patient's systolic blood pressure
    /// </summary>
    short BloodPressureSystolic { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI patient's diastolic blood pressure
    /// </summary>
    short BloodPressureDiastolic { get; set; }

    /// <summary>
    /// Gets or sets the number of hours since the patient's symptoms began
    /// </summary>
    short HoursSinceOnset { get; set; }

    /// <summary>
    /// Gets or sets the number of minutes past the hour since the patient's symptoms began
    /// </summary>
    short MinutesSinceOnset { get; set; }

    /// <summary>
    /// Gets or sets whether the ACI-TIPI patient has a diabetes history
    /// </summary>
    byte HistoryOfDiabetes { get; set; }

    /// <summary>
    /// Gets or sets whether the ACI-TIPI patient has a hypertension history
    /// </summary>
    byte HistoryOfHypertension { get; set; }
  }

  /// <summary>
  /// Provides access to ACI-TIPI results
  /// </summary>
  public interface IVitalTwlAciTipiResults
  {
    /// <summary>
    /// Gets or sets the ACI-TIPI prediction score
    /// </summary>
    float AciTipiScore { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI r multiplier
    /// </summary>
    float Intercept { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Chest Pain Type indicator
    /// </summary>
    short ChestPain { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI primary chest pain type
    /// </summary>
    short ChestPainPrimaryComplaint { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI male gender indicator
    /// </summary>
    short GenderMale { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI greater than or equal to 40 years indicator
    /// </summary>
    short Age40 { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI greater than or equal to 50 years indicator
    /// </summary>
    short Age50 { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI age and gender product
    /// </summary>
    short AgeGenderProduct { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI abnormal q waves indicator
    /// </summary>
    short AbnormalQWaves { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI ST Elevation indicator
    /// </summary>
    short StElevation { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI ST depression value
    /// </summary>
    float StDepression { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI hyperacute T waves indicator
    /// </summary>
    short HyperacuteTWaves { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI inverted T waves value
    /// </summary>
    float InvertedTWaves { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI ST depression and T wave product
    /// </summary>
    short StDepressionTWaveProduct { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI pre code 1 value
    /// </summary>
    float PreCode1 { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI pre code 5 value
    /// </summary>
    float PreCode5 { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI pre code 9 value
    /// </summary>
    float PreCode9 { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI standard code 7 value
    /// </summary>
    float StdCode7 { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Not Std indicator
    /// </summary>
    short NotStd { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Pri Std indicator
    /// </summary>
    short PriStd { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Slope Std indicator
    /// </summary>
    short SlopeStd { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Recip Std indicator
    /// </summary>
    short RecipStd { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Left ventricular hypertrophy indicator
    /// </summary>
    short Lvh { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Pacemaker indicator
    /// </summary>
    short Pacemaker { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Left bundle branch block indicator
    /// </summary>
    short Lbbb { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Right bundle branch block indicator
    /// </summary>
    short Rbbb { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Early repolarization indicator
    /// </summary>
    short EarlyRepol { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Pericarditis indicator
    /// </summary>
    short Pericarditis { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Error indicator 1
    /// </summary>
    short Error1 { get; set; }

    /// <summary>
    /// Gets or sets the ACI-TIPI Error indicator 2
    /// </summary>
    short Error2 { get; set; }
  }

  /// <summary>
  /// Provides access to the TPI results
  /// </summary>
  public interface IVitalTwlTpiResults
  {
    /// <summary>
    /// Gets or sets the TPI 30 day mortality prediction score
    /// </summary>
    float TpiThirtyDayMortality { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality prediction score with thrombolysis
    /// </summary>
    float TpiThirtyDayMortalityWithThrombolysis { get; set; }

    /// <summary>
    /// Gets or sets the TPI 1 year mortality prediction score
    /// </summary>
    float TpiOneYearMortality { get; set; }

    /// <summary>
    /// Gets or sets the TPI 1 year mortality prediction score with thrombolysis
    /// </summary>
    float TpiOneYearMortalityWithThrombolysis { get; set; }

    /// <summary>
    /// Gets or sets the TPI 48 hour cardiac arrest prediction score
    /// </summary>
    float Tpi48HourCardiacArrest { get; set; }

    /// <summary>
    /// Gets or sets the TPI 48 hour cardiac arrest prediction score with thrombolysis
    /// </summary>
    float Tpi48HourCardiacArrestWithThrombolysis { get; set; }

    /// <summary>
    /// Gets or sets the TPI intracranial hemorrhage prediction score
    /// </summary>
    float TpiIntracranialHemorrhage { get; set; }

    /// <summary>
    /// Gets or sets the TPI major bleed prediction score
    /// </summary>
    float TpiMajorBleed { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality intercept value
    /// </summary>
    float ThirtyDayIntercept { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality age value
    /// </summary>
    short ThirtyDayAge { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality sbp value
    /// </summary>
    short ThirtyDaySbp { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality history of diabetes value
    /// </summary>
    short ThirtyDayHistoryOfDiabetes { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality heart rate value
    /// </summary>
    short ThirtyDayHeartRate { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality MI size value
    /// </summary>
    float ThirtyDayMiSize { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality Q wave value
    /// </summary>
    short ThirtyDayQWave { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality Anterior MI location value
    /// </summary>
    short ThirtyDayAmiLocation { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality right bundle branch block value
    /// </summary>
    short ThirtyDayRbbb { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality ST Elevation value
    /// </summary>
    float ThirtyDayCpEcg { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality time to tx difference value
    /// </summary>
    float ThirtyDayEarly { get; set; }

    /// <summary>
    /// Gets or sets the TPI 30 day mortality time to tx interaction value
    /// </summary>
    float ThirtyDayEarlyIndex { get; set; }

    /// <summary>
    /// Gets or sets the TPI inferior AMI indicator value
    /// </summary>
    short InferiorAmi { get; set; }

    /// <summary>
    /// Gets or sets the TPI anterior AMI indicator value
    /// </summary>
    short AnteriorAmi { get; set; }

    /// <summary>
    /// Gets or sets the TPI posterior AMI indicator value
    /// </summary>
    short PosteriorAmi { get; set; }

    /// <summary>
    /// Gets or sets the TPI abnormal q wave count value
    /// </summary>
    short AbnormalQWaveCount { get; set; }

    /// <summary>
    /// Gets or sets the TPI 1 year mortality intercept value
    /// </summary>
    float OneYearIntercept { get; set; }

    /// <summary>
    /// Gets or sets the TPI 1 year mortality age value
    /// </summary>
    short OneYearAge { get; set; }

    /// <summary>
    /// Gets or sets the TPI 1 year mortality heart rate value
    /// </summary>
    short OneYearHeartRate { get; set; }

    /// <summary>
    /// Gets or sets the TPI 1 year mortality Q wave value
    /// </summary>
    short OneYearQWave { get; set; }

    /// <summary>
    /// Gets or sets the TPI 1 year mortality anterior AMI value
    /// </summary>
    short OneYearAnteriorAmi { get; set; }

    /// <summary>
    /// Gets or sets the TPI 1 year mortality right bundle branch block value
    /// </summary>
    short OneYearRbbb { get; set; }

    /// <summary>
    /// Gets or sets the TPI 48 hour cardiac arrest age value
    /// </summary>
    float CardiacArrestAge { get; set; }

    /// <summary>
    /// Gets or sets the TPI 48 hour cardiac arrest systolic value
    /// </summary>
    short CardiacArrestSystolic { get; set; }

    /// <summary>
    /// Gets or sets the TPI 48 hour cardiac arrest MI size value
    /// </summary>
    float CardiacArrestMiSize { get; set; }

    /// <summary>
    /// Gets or sets the TPI 48 hour cardiac arrest CP ECG value
    /// </summary>
    float CardiacArrestStecp { get; set; }

    /// <summary>
    /// Gets or sets the TPI 48 hour cardiac arrest QT value
    /// </summary>
    float CardiacArrestQt { get; set; }

    /// <summary>
    /// Gets or sets the TPI 48 hour cardiac arrest time to PTCA value
    /// </summary>
    float TimeEcg { get; set; }

    /// <summary>
    /// Gets or sets the TPI 48 hour cardiac arrest age value
    /// </summary>
    short IntercranialHemorrhageAge { get; set; }

    /// <summary>
    /// Gets or sets the excess blood pressure value
    /// </summary>
    float ExcessBloodPressure { get; set; }

    /// <summary>
    /// Gets or sets the TPI major bleed age value
    /// </summary>
    short MajorBleedAge { get; set; }

    /// <summary>
    /// Gets or sets the TPI major bleed male gender value
    /// </summary>
    short MajorBleedGenderMale { get; set; }

    /// <summary>
    /// Gets or sets the TPI major bleed hypertension history value
    /// </summary>
    short MajorBleedHistoryOfHypertension { get; set; }

    /// <summary>
    /// Gets or sets the TPI major bleed systolic blood pressure value
    /// </summary>
    short MajorBleedSystolicBloodPressure { get; set; }

    /// <summary>
    /// Gets or sets the TPI major bleed heartrate value
    /// </summary>
    float MajorBleedHeartRate { get; set; }

    /// <summary>
    /// Gets or sets the TPI major bleed dose adjustment value
    /// </summary>
    float MajorBleedDoseAdjustment { get; set; }

    /// <summary>
    /// Gets or sets the TPI gender dose value
    /// </summary>
    float MajorBleedGenderDose { get; set; }

    /// <summary>
    /// Gets or sets the TPI left ventricular hypertrophy indicator
    /// </summary>
    short Lvh { get; set; }

    /// <summary>
    /// Gets or sets the TPI pacemaker indicator
    /// </summary>
    short Pacemaker { get; set; }

    /// <summary>
    /// Gets or sets the TPI left bundle branch block indicator
    /// </summary>
    short Lbbb { get; set; }

    /// <summary>
    /// Gets or sets the TPI right bundle branch block indicator
    /// </summary>
    short Rbbb { get; set; }

    /// <summary>
    /// Gets or sets the TPI early repolarization indicator
    /// </summary>
    short EarlyRepol { get; set; }

    /// <summary>
    /// Gets or sets the TPI pericarditis indicator
    /// </summary>
    short Pericarditis { get; set; }

    /// <summary>
    /// Gets or sets the TPI error indicator 1
    /// </summary>
    short Error1 { get; set; }

    /// <summary>
    /// Gets or sets the TPI error indicator 2
    /// </summary>
    short Error2 { get; set; }
  }

  /// <summary>
  /// Provides access to ECG data
  /// </summary>
  public interface IVitalTwlEcgData
  {
    /// <summary>
    /// Gets or sets the collection of ECG sample sets
    /// </summary>
    IVitalTwlEcgDataSampleSet[] SampleSets { get; set; }
  }

  /// <summary>
  /// Provides access to ECG sample data
  /// </summary>
  public interface IVitalTwlEcgDataSampleSet
  {
    /// <summary>
    /// Gets or sets an array of ECG leads
    /// </summary>
    IVitalTwlEcgDataSample[] Leads { get; set; }
  }

  /// <summary>
  /// Provides access to an ECG lead sample
  /// </summary>
  public interface IVitalTwlEcgDataSample
  {
    /// <summary>
    /// Gets the sample value in millivolts
    /// </summary>
    double Value { get; }

    /// <summary>
    /// Gets or sets the device specific reported ecg data in units of 10 microvolts.
    /// </summary>
    sbyte EcgSample { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the sync detected bit is on
    /// </summary>
    bool SyncDetect { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the leads high slew noise level exceeded threshold bit is on
    /// </summary>
    bool HighSlew { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the invalid sample bit is on (unused internally)
    /// </summary>
    bool Invalid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the pace pulse detected bit is on
    /// </summary>
    bool PacePulse { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the leads off bit is on (unused internally)
    /// </summary>
    bool LeadsOff { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the qrs detected bit is on
    /// </summary>
    bool QrsDetect { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the noisy shallow high freq noise present bit is on
    /// </summary>
    bool HsNoisy { get; set; }
  }

  /// <summary>
  /// Provides access to the enumeration names for the twelve lead file.
  /// </summary>
  public interface IVitalTwlEnumNames
  {
    /// <summary>
    /// Gets the lead name at the associated index
    /// </summary>
    /// <param name="lead">Lead index</param>
    /// <returns>Lead name</returns>
    string LeadName(TwelveLeadType lead);

    /// <summary>
    /// Gets the measurement name at the associated index
    /// </summary>
    /// <param name="reading">Measurement index</param>
    /// <returns>Measurement name</returns>
    string ReadingName(Reading reading);
  }

  /// <summary>
  /// Provides access to patient meta information
  /// </summary>
  public interface IVitalTwlPatientInfo
  {
    /// <summary>
    /// Gets or sets the culture info that represents the original presentation string information
    /// </summary>
    CultureInfo Culture { get; set; }

    /// <summary>
    /// Gets or sets the frequency filter
    /// </summary>
    TwelveLeadNotchFilter Filter { get; set; }

    /// <summary>
    /// Gets or sets the response filter range low limit in Hertz (Hz)
    /// </summary>
    double ResponseFilterRangeLowHz { get; set; }

    /// <summary>
    /// Gets or sets the response filter range high limit in Hertz (Hz)
    /// </summary>
    double ResponseFilterRangeHighHz { get; set; }

    /// <summary>
    /// Gets the paper speed indicator
    /// </summary>
    string PaperSpeed { get; }

    /// <summary>
    /// Gets or sets the age in years (4 digits)
    /// </summary>
    long Age { get; set; }

    /// <summary>
    /// Gets or sets the patient's gender
    /// </summary>
    TwelveLeadGender Gender { get; set; }

    /// <summary>
    /// Gets or sets the identification of the device performing the acquisition
    /// </summary>
    string DeviceId { get; set; }

    /// <summary>
    /// Gets or sets the date of the acquisition
    /// </summary>
    string RecordDate { get; set; }

    /// <summary>
    /// Gets or sets the patient identification
    /// </summary>
    string PatientId { get; set; }

    /// <summary>
    /// Gets or sets the patient's name
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Gets or sets the patient's first name
    /// </summary>
    string FirstName { get; set; }

    /// <summary>
    /// Gets or sets the patient's middle name
    /// </summary>
    string MiddleName { get; set; }

    /// <summary>
    /// Gets or sets the patient's last name
    /// </summary>
    string LastName { get; set; }
  }

  /// <summary>
  /// Provides access to miscellaneous patient data
  /// </summary>
  public interface IVitalTwlPatientData
  {
    /// <summary>
    /// Gets or sets the automated ventricular rate as 10 times the value in beats per minute
    /// </summary>
    long VentRate { get; set; }

    /// <summary>
    /// Gets or sets the automated P wave duration as 10 times the value in milliseconds
    /// </summary>
    long PDuration { get; set; }

    /// <summary>
    /// Gets or sets the automated PR interval as 10 times value in milliseconds
    /// </summary>
    long PrInterval { get; set; }

    /// <summary>
    /// Gets or sets the automated QRS duration as 10 times value in milliseconds
    /// </summary>
    long QrsDuration { get; set; }

    /// <summary>
    /// Gets or sets the automated QT duration as 10 times the value in milliseconds
    /// </summary>
    long QtDuration { get; set; }

    /// <summary>
    /// Gets or sets the automated QTc interval as 10 times the value in milliseconds
    /// </summary>
    long QtcDuration { get; set; }

    /// <summary>
    /// Gets or sets the automated P axis in degrees
    /// </summary>
    long PAxis { get; set; }

    /// <summary>
    /// Gets or sets the automated R axis in degrees
    /// </summary>
    long RAxis { get; set; }

    /// <summary>
    /// Gets or sets the automated T axis in degrees
    /// </summary>
    long TAxis { get; set; }

    /// <summary>
    /// Gets or sets an array of signed codes indicating EKG analysis statement indicators
    /// </summary>
    long[] AnalysisCodes { get; set; }

    /// <summary>
    /// Gets or sets the culture info that represents the original presentation string information
    /// </summary>
    CultureInfo Culture { get; set; }

    /// <summary>
    /// Gets a string representation of the current analysis codes
    /// </summary>
    string Analyses { get; }

    /// <summary>
    /// Gets or sets the Simoon's analysis result
    /// </summary>
    SimoonsResult Simoons { get; set; }

    /// <summary>
    /// Gets or sets the initial heart rate
    /// </summary>
    int InitialHeartRate { get; set; }

    /// <summary>
    /// Gets or sets the source of the initial heart rate
    /// </summary>
    HeartRateSource HeartRateSource { get; set; }

    /// <summary>
    /// Gets or sets the status of the initial heart rate
    /// </summary>
    HeartRateStatus HeartRateStatus { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether STEMI analysis should be performed
    /// </summary>
    bool AcuteStemi { get; set; }

    /// <summary>
    /// Gets a value indicating whether STEMI criteria was met
    /// </summary>
    bool Stemi { get; }

    /// <summary>
    /// Gets or sets the 3-lead heart rate
    /// </summary>
    int VitalHeartRate { get; set; }
  }

  /// <summary>
  /// Provides access to measurement data
  /// </summary>
  public interface IVitalTwlMeasurementData
  {
    /// <summary>
    /// Gets or sets an array of waveform measurement intervals
    /// </summary>
    IVitalTwlReadings[] Leads { get; set; }
  }

  /// <summary>
  /// Provides access to a set of measurement intervals
  /// </summary>
  public interface IVitalTwlReadings
  {
    /// <summary>
    /// Gets or sets an array of measurement intervals
    /// </summary>
    long[] Readings { get; set; }
  }
}
