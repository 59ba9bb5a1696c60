namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// NIBP mode
  /// </summary>
  [Serializable]
  public enum NibpMode : short
  {
    /// <summary>
    /// Not taking a BP either automatically or STAT
    /// </summary>
    Idle = 0,

    /// <summary>
    /// Automatic cuff inflation is enabled
    /// </summary>
    Auto = 1,

    /// <summary>
    /// Blood Pressure measurement done once
    /// </summary>
    Stat = 2,

    /// <summary>
    /// Automatic cuff inflation is enabled
    /// </summary>
    On = 3,

    /// <summary>
    /// Automatic cuff inflation is disable
    /// </summary>
    Off = 4,

    /// <summary>
    /// cofigured retry count has been exhausted
    /// </summary>
    Failure = 5,

    /// <summary>
    /// BP sent and no response within the timeout period
    /// </summary>
    CommunicationsFailure = 6,

    /// <summary>
    /// A BP is in progress for the purpose of taking a reading
    /// </summary>
    Reading = 7,

    /// <summary>
    /// A BP is in progress for the purpose of calibration check
    /// </summary>
    ReadingPending = 8,

    /// <summary>
    /// BP has been started
    /// </summary>
    ReadingStarted = 9,

    /// <summary>
    /// BP has been stopped
    /// </summary>
    ReadingStopped = 10,

    /// <summary>
    /// NIBP is in Low Voltage mode
    /// </summary>
    LowVoltage = 11,

    /// <summary>
    /// NIBP module is currently perfoming a calibration check
    /// </summary>
    CalibrationCheck = 12,

    /// <summary>
    /// NIBP cuff occlusion is detected
    /// </summary>
    CuffBlock = 13,

    /// <summary>
    /// NIBP cuff overpressure is detected
    /// </summary>
    OverPressure = 14,

    /// <summary>
    /// NIBP leak is detected
    /// </summary>
    AirLeak = 15,

    /// <summary>
    /// NIBP module is sending invalid commands to the NIBP
    /// </summary>
    HostError = 16,

    /// <summary>
    /// NIBP module has detected poor quality information
    /// </summary>
    WeakPulse = 17,

    /// <summary>
    /// NIBP module has detected invalid air pressure (tube disconnected/cuff off)/ has not seen a slope calibration in X minutes.
    /// </summary>
    EquipmentCheck = 18,

    /// <summary>
    /// The system has taken a reading with the cuff at an ambient temperature outside the allowable limits of 41° F (5° C) and 115° F (46° C)
    /// </summary>
    AmbientTemperatureOutOfRange = 19,

    /// <summary>
    /// NIBP system detects that an artifact from patient or environment causes erroneous pressure measurements that exceed R5 or NIBP pressure noise limits.
    /// </summary>
    Artifact = 20,

    /// <summary>
    /// NIBP system detects that a neonate is present on NIBP Adult mode
    /// </summary>
    NeonateDetected = 21,

    /// <summary>
    /// NIBP self-test failed on power-on self-test (POST)
    /// </summary>
    SelfTestFailure = 22,

    /// <summary>
    /// Sent on completion of Start Calibration CheckComplete
    /// </summary>
    CalibrationCheckComplete = 23,

    /// <summary>
    /// Will always exist when event is NIBP, but only when NIBPDetailedStatusReporting parameter is True
    /// </summary>
    DeviceStatus = 24,
  }
}
