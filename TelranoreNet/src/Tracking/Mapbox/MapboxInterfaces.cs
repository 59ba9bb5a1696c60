/*
 * Declares a credential source, a map service whose directions and matching calls each come in a
 * raw response form and a reduced form (a nullable route duration or a snapped point), and routing
 * modes.
 */
using System.Threading.Tasks;

namespace Telranor.eNet.Tracking.Mapbox
{
    public interface ICredentialService
    {
        Task<SdkCredentials> GetCredentials();
    }

    public interface IMapService
    {
        bool LogRequests { get; set; }
        Task<int?> GetRouteDurationInSeconds(DirectionsParameters @params);
        Task<DirectionsResponse> GetDirections(DirectionsParameters @params);
        Task<GpsPoint> GetSnappedGpsPoint(MatchingParameters @params);
        Task<MatchingResponse> MatchRoute(MatchingParameters @params);
    }

    public enum RoutingMode
    {
        DrivingWithNoTraffic,
        DrivingWithTraffic,
        Walking,
        Cycling
    }
}
