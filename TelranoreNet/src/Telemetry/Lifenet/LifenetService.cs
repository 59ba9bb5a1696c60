/*
 * Builds record-list requests for the Midatra service from telemetry settings and passes
 * single-record requests straight through. The account id comes from the service's authentication
 * response each time it is read.
 */
#region

using System.Threading.Tasks;
using System.Windows.Threading;
using VelnoTor;
using VelnoTor.Lifenet;
using Telranor.Utilities;

#endregion

namespace Telranor.eNet.Telemetry.Lifenet
{
    public class LifenetService
    {
        #region Declarations

        private readonly IMidatraService _midatraService;
        /// <summary>
        /// Null when the service or its AuthenticateResponse is null; it is read again for each
        /// request, so a later authentication is picked up.
        /// </summary>
        public string LifenetAccountId => _midatraService?.AuthenticateResponse?.LifenetAccountId;

        #endregion

        #region Constructors

        public LifenetService(IMidatraService midatraService)
        {
            _midatraService = midatraService;
        }

        #endregion

        #region Methods

        public Task<System.Collections.Generic.List<PatientRecordInfo>> GetPatientRecordInfos()
        {
            // Stays 0 when MaxLifenetRecordAge is zero or less.
            var tempMaxSeconds = 0;
            if (Globals.Settings.Telemetry.MaxLifenetRecordAge > 0)
            {
                // Converts the age and its units to whole seconds, dropping any fraction; for
                // example, a span of two hours sends 7200.
                tempMaxSeconds = (int) Time.GetTimeSpan(Globals.Settings.Telemetry.MaxLifenetRecordAge,
                                                        Globals.Settings.Telemetry.MaxLifenetRecordAgeUnits)
                                          .TotalSeconds;
            }

            return _midatraService.GetPatientRecordInfos(new GetPatientRecordInfosRequest
            {
                MaxRecordAgeInSeconds = tempMaxSeconds,
                MaxRecordCount = Globals.Settings.Telemetry.MaxLifenetRecordCount,
                LifenetAccountId = LifenetAccountId
            });
        }

        public Task<PatientRecord> GetPatientRecord(GetPatientRecordRequest request)
        {
            // Forwards the request unchanged and returns the service's task.
            return _midatraService.GetPatientRecord(request);
        }

        #endregion
    }
}
