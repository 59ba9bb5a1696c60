// Written for this build: the resource table of the AED G5 parser (its .resx) is missing, and with
// it the names of the files on a card, their extensions and the record names the parser looks
// for. Each entry holds its own name, as a hidden string is handed back undecoded; only the
// extensions that the code names itself (a zip export, a card image) hold their value. So a real
// card's files are not found: the README says so.
namespace RALBEREN.EvmeFen.Parser
{
    internal static class EvmeFenResource
    {
        internal const string AedFileExtensionPattern = "AedFileExtensionPattern";

        internal const string Analyzing = "Analyzing";

        internal const string AnalyzingNotAdvised = "AnalyzingNotAdvised";

        internal const string Biphasic = "Biphasic";

        internal const string CFGName = "CFGName";

        internal const string Charging = "Charging";

        internal const string DirectoryErrorSeparator = "DirectoryErrorSeparator";

        internal const string ElectrodeOn = "ElectrodeOn";

        internal const string ErrorListSeparator = "ErrorListSeparator";

        internal const string ExtCdz = ".cdz";

        internal const string ExtCrd = ".crd";

        internal const string ExtUnzip = ".zip";

        internal const string FilesNotFoundSuffix = "FilesNotFoundSuffix";

        internal const string NoShockAdvised = "NoShockAdvised";

        internal const string Offline8032FileSub = "Offline8032FileSub";

        internal const string OperatorInfo = "OperatorInfo";

        internal const string Ready = "Ready";

        internal const string Rescue960File = "Rescue960File";

        internal const string RescueSub1File = "RescueSub1File";

        internal const string RescueSub2File = "RescueSub2File";

        internal const string ShockAdvised = "ShockAdvised";

        internal const string StartCPR = "StartCPR";

        internal const string Status = "Status";

        internal const string StopCPR = "StopCPR";

        internal const string TIMEName = "TIMEName";

        internal const string TemplateCardNumber = "TemplateCardNumber";
    }
}
