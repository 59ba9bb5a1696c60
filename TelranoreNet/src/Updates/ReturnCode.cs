/*
 * Maps update-check return codes to names; only UpdatesAvailable is zero, and every other code is
 * negative.
 */
namespace Telranor.eNet.Updates
{
    public enum ReturnCode
    {
        UpdatesAvailable = 0,
        NoUpdatesAvailable = -536870895,
        CommandLineOptionsAreDisabled = -536870887,
        TimeUntilNextUpdateCheckHasNotElapsed = -536870886,
        InvalidUpdateLicense = -536870872,
        PathExpandError = -536870911,
        ConfigFileNotFound = -536870910,
        UndefinedConfigFileFormat = -536870909,
        UndefinedFileVersion = -536870908,
        UnableToSaveFile = -536870907,
        InvalidCommandLine = -536870906,
        InvalidClientConfig = -536870905,
        InvalidServerConfig = -536870898,
        ErrorInvalidUpdateEntry = -536870892,
        ErrorUrlNotFound = -536870888,
        ErrorAlreadyRunning = -536870873,
        ErrorLicenseCheckInstallDeny = -536870871,
        /// <summary>
        /// Has the same value as TimeUntilNextUpdateCheckHasNotElapsed, so a switch cannot list
        /// both, and converting the number back to a name may give either.
        /// </summary>
        ErrorCheckFreqNotElapsed = -536870886,
        ErrorStartingProcess = -100000001,
        ErrorGettingUpdateFileUrl = -100000002
    }
}
