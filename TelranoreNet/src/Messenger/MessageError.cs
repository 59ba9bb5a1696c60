/*
 * Holds a message error type and maps it to the text shown to the user: "" for None and
 * "Unspecified error" for any value not listed.
 */
namespace Telranor.eNet.Messenger
{
  public class MessageError
  {
    public enum Types
    {
      None,
      TooManyFailedSends,
      UnknownError,
      MesssageNotFoundOnServer,
      ErrorUpdatingMessageStatus,
    }

    public Types Type { get; set; }

    /// <summary>
    /// Computed on every read, so it follows Type at once, though no change notification is raised.
    /// </summary>
    public string Text => GetText();

    public MessageError()
    {
      Type = Types.None;
    }

    private string GetText()
    {
      switch (Type)
      {
        case Types.None:
          return "";
        case Types.TooManyFailedSends:
          return "Error sending message. Too many failed sends. Click 'Retry' to try again.";
        case Types.UnknownError:
          return "Error sending message. Click 'Retry' to try again.";
        case Types.MesssageNotFoundOnServer:
          return "Message age exceeded, no longer available.";
        case Types.ErrorUpdatingMessageStatus:
          return "Failed to update message status.";
        default:
          return "Unspecified error";
      }
    }
  }
}
