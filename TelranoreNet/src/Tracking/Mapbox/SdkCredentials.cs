/*
 * Wraps a single access token string with no other state.
 */
using System.Diagnostics.CodeAnalysis;
using RestSharp;

namespace Telranor.eNet.Tracking.Mapbox;

public class SdkCredentials
{
    public string AccessToken { get; set; }
}
