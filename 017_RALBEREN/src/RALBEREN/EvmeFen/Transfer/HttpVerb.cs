// Written for this build: the verb names that PatientDemographicClient hands to the
// communication client were missing.
namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// HTTP verbs.
    /// </summary>
    internal static class HttpVerb
    {
        public const string GET = "GET";
        public const string PUT = "PUT";
    }
}
