// Part of the licence module written for this build (see License.cs).
namespace RALBEREN.EvmeFen.License
{
    /// <summary>
    /// Licence levels, lowest first; None means no licence.
    /// </summary>
    public enum LicenseType
    {
        None = 0,
        DisplayOnly,
        Community,
        BaseSdk,
        Aed,
        Standard,
        StandardPro,
        Pro,
        Professional,
        TX3,
        OPDMS,
        Cape50_D2,
        EvmeFenSDK
    }
}
