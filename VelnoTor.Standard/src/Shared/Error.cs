namespace VelnoTor.Shared
{
    public enum ErrorCode
    {
        Undefined,
        UnExpectedError,
        InvalidLogin,
        InvalidCredentials,
        AccountLocked,
        MessageNotFound,
        MessageStatusNotFound
    }

    /// <summary>
    /// An error the service reports in a reply body.
    /// </summary>
    public class Error
    {
        public ErrorCode Code { get; set; }
        public string Message { get; set; }

        public string GetLogMessage()
        {
            return $"Error {Code}: {Message}";
        }
    }
}
