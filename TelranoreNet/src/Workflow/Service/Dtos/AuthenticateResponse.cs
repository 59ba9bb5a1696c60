/*
 * Internal class pairing a user name with a token string.
 */
namespace Telranor.eNet.Workflow.Service.Dtos
{
    class AuthenticateResponse
    {
        public string UserName { get; set; }
        public string Token { get; set; }
    }
}
