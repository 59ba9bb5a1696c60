namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the system mode
  /// </summary>
  [Serializable]
  public enum SystemMode : short
  {
    /// <summary>
    /// Standby mode
    /// </summary>
    StandBy = 0,

    /// <summary>
    /// Auto defib mode
    /// </summary>
    AutoDefib = 1,

    /// <summary>
    /// Auto monitor mode
    /// </summary>
    AutoMonitor = 2,

    /// <summary>
    /// Illegal pace mode
    /// </summary>
    IllegalPace = 3,

    /// <summary>
    /// Manual defib mode
    /// </summary>
    ManualDefib = 4,

    /// <summary>
    /// Manual pace mode
    /// </summary>
    ManualPace = 5,

    /// <summary>
    /// Manual monitor mode
    /// </summary>
    ManualMonitor = 6,

    /// <summary>
    /// Verify mode
    /// </summary>
    Verify = 7,

    /// <summary>
    /// Monitor mode
    /// </summary>
    Monitor = 8,

    /// <summary>
    /// Off mode
    /// </summary>
    Off = 9,

    /// <summary>
    /// System configuration mode
    /// </summary>
    SystemConfiguration = 10,

    /// <summary>
    /// Manufacturing configuration mode
    /// </summary>
    ManufacturingConfiguration = 11,

    /// <summary>
    /// System calibration mode
    /// </summary>
    SystemCalibration = 12,

    /// <summary>
    /// Mentor mode
    /// </summary>
    Mentor = 13,

    /// <summary>
    /// Biomedical mode
    /// </summary>
    Biomedical = 14,

    /// <summary>
    /// Pace or Auto mode
    /// </summary>
    PaceOrAuto = 15,

    /// <summary>
    /// The system has entered into the Nibp service mode
    /// </summary>
    NibpService = 16,

    /// <summary>
    /// The system has entered into the utility mode
    /// </summary>
    Utility = 17,

    /// <summary>
    /// The system has entered into the AC charger mode
    /// </summary>
    AcCharger = 18,

    /// <summary>
    /// The system has entered into the data transfer mode
    /// </summary>
    DataTransfer = 19,

    /// <summary>
    /// The system has entered into the device check mode
    /// </summary>
    DeviceCheck = 20,

    /// <summary>
    /// The system has entered into the life threatening mode
    /// </summary>
    RescueProtocol = 21,

    /// <summary>
    /// The system is exits the life threatening alarm mode
    /// </summary>
    ExitRescueProtocol = 22,

    /// <summary>
    /// The system has entered into the AED mode
    /// </summary>
    AedMode = 23,

    /// <summary>
    /// The system has entered into the manual mode
    /// </summary>
    ManualMode = 24,

    /// <summary>
    /// The system has entered into the power down case upload mode
    /// </summary>
    PowerDownCaseUploadMode = 25,

    /// <summary>
    /// The system has entered into the device check case upload mode
    /// </summary>
    DeviceCheckCaseUploadMode = 26,
  }
}
