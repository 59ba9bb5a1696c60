namespace RALBEREN.EvmeFen.Parser
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  ///  IBP Labels
  /// </summary>
  [Guid("3E57A035-AA77-4f8b-ADAE-3617E2DE3B8C")]
  [Serializable]
  public enum IbpLabel : short
  {
    /// <summary>
    /// Arterial Blood Pressure
    /// </summary>
    Art = 0,

    /// <summary>
    /// Pulmonary Artery Blood Pressure
    /// </summary>
    Pa = 1,

    /// <summary>
    /// Central Venous Pressure
    /// </summary>
    Cvp = 2,

    /// <summary>
    /// Intracranial Blood Pressure
    /// </summary>
    Icp = 3,

    /// <summary>
    /// Blood Pressure Port One
    /// </summary>
    P1 = 4,

    /// <summary>
    /// Blood Pressure Port Two
    /// </summary>
    P2 = 5,

    /// <summary>
    /// IBP Port not active
    /// </summary>
    None = 6,

    /// <summary>
    /// IBP Label not specified in Vital data
    /// </summary>
    Unspecified = 7,

    /// <summary>
    /// Arterial Blood Pressure
    /// </summary>
    Abp = 8,

    /// <summary>
    /// Aorta Blood Pressure
    /// </summary>
    Ao = 9,

    /// <summary>
    /// Left Atrial Pressure
    /// </summary>
    Lap = 10,

    /// <summary>
    /// Pulmonary Arterial Pressure
    /// </summary>
    Pap = 11,

    /// <summary>
    /// Right Atrial Pressure
    /// </summary>
    Rap = 12,

    /// <summary>
    /// Umbilical Artery Pressure
    /// </summary>
    Uap = 13,

    /// <summary>
    /// Umbilical Venous Pressure
    /// </summary>
    Uvp = 14,

    /// <summary>
    /// Brachial Artery Pressure
    /// </summary>
    Bap = 15,

    /// <summary>
    /// Femoral Artery Pressure
    /// </summary>
    Fap = 16,

    /// <summary>
    /// Blood Pressure Port Three
    /// </summary>
    P3 = 17,

    LACVP = 18,
  }
}
