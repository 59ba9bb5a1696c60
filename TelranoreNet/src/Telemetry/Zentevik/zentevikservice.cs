/*
 * Turns the current server settings into Corsium requests and forwards them to IMidatraService,
 * returning its tasks without awaiting them. Credentials and request values are read from
 * ServerSettingsService on every call, so changed settings apply to the next request.
 */
using System.Threading.Tasks;
using VelnoTor;
using VelnoTor.Zentevik;
using NLog;

namespace Telranor.eNet.Telemetry.Zentevik
{
    public class ZentevikService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IMidatraService _midatraService;
        private readonly ServerSettingsService _serverSettingsService;


        public ZentevikService(IMidatraService midatraService, ServerSettingsService serverSettingsService)
        {
            _midatraService = midatraService;
            _serverSettingsService = serverSettingsService;
        }


        /// <summary>
        /// Returns whether all Corsium connection settings are present.
        /// </summary>
        /// <returns></returns>
        public bool IsConfigured()
        {
            // The monitor serial number and the age and count settings are not part of this check,
            // so a configured service may still send them unset.
            if (string.IsNullOrEmpty(_serverSettingsService.CorsiumBaseUrl) ||
                string.IsNullOrEmpty(_serverSettingsService.CorsiumUsername) ||
                string.IsNullOrEmpty(_serverSettingsService.CosriumPassword) ||
                string.IsNullOrEmpty(_serverSettingsService.CorsiumOrganizationName))
            {
                return false;
            }

            return true;
        }


        public Task<Get12LeadInfosResponse> Get12LeadInfos()
        {
            // Each call builds a fresh request from the settings; the organization name goes on
            // the request, separately from the credentials.
            Get12LeadInfosRequest request = new Get12LeadInfosRequest
            {
                CorsiumOrganizationName = _serverSettingsService.CorsiumOrganizationName,
                MaxItemAgeInSeconds = _serverSettingsService.MaxCorsiumMonitorDataAgeInSeconds,
                MaxItemCount = _serverSettingsService.MaxCorsiumMonitorDataCount,
                MonitorSerialNumber = _serverSettingsService.CorsiumMonitorSerialNumber,
                CorsiumCredentials = GetCorsiumCredentials()
            };

            return _midatraService.Get12LeadInfos(request);
        }


        public Task<Get12LeadResponse> Get12Lead(TwelveLeadInfo twelveLeadInfo, bool includeVitalsMessageText)
        {
            // Only the entry's incident and event IDs are used, and a null twelveLeadInfo throws
            // NullReferenceException here. Vitals are always excluded, while including the vitals
            // message text is the caller's choice.
            Get12LeadRequest request = new Get12LeadRequest
            {
                IncidentId = twelveLeadInfo.IncidentId,
                EventId = twelveLeadInfo.EventId,
                IncludeVitals = false,
                IncludeVitalsMessageText = includeVitalsMessageText,
                CorsiumCredentials = GetCorsiumCredentials()
            };

            var response = _midatraService.Get12Lead(request);
            // Logs the incident and event IDs when the service returns null; the value goes back
            // to the caller either way.
            if (response == null)
            {
                _logger.Error("Error getting 12-lead for incident: " + twelveLeadInfo.IncidentId + "; event: " + twelveLeadInfo.EventId);
            }

            return response;
        }


        private CorsiumCredentials GetCorsiumCredentials()
        {
            // A new credentials object per request, built from the current base URL, username and
            // password settings.
            CorsiumCredentials corsiumCredentials = new CorsiumCredentials
            {
                BaseUrl = _serverSettingsService.CorsiumBaseUrl,
                Username = _serverSettingsService.CorsiumUsername,
                Password = _serverSettingsService.CosriumPassword
            };
            return corsiumCredentials;
        }
    }
}
