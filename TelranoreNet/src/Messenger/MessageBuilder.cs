/*
 * Turns one MessageInfo into one outgoing Message per recipient. Each message has a text part
 * numbered 1, then one file part per attachment, and a header built from the info. When tracking
 * is on and a tracking service exists, the current position is appended to the body, and for
 * recipients with coordinates an ETA is appended to the subject. _info is overwritten on each
 * CreateMessages call and read by every helper, so overlapping calls on one instance would share
 * it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telranor.eNet.Tracking;
using System.Linq;
using Telranor.eNet.Tracking.Mapbox;

namespace Telranor.eNet.Messenger
{
  internal class MessageBuilder
  {
    public const string ATTACHMENT_SUFFIX = "<<See attached file>>";
    public const string ATTACHMENTS_SUFFIX = "<<See attached files>>";
    
    private readonly ITrackingService _trackingService;

    /// <summary>
    /// Set at the start of CreateMessages and read by every helper below.
    /// </summary>
    private MessageInfo _info;

    private const string EMPTY_SUBJECT_STRING = "<<Empty>>";
    private const string EMPTY_BODY_STRING = "<<Empty>>";

    public MessageBuilder(ITrackingService trackingService)
    {
      _trackingService = trackingService;
    }

    public async Task<List<Message>> CreateMessages(MessageInfo info)
    {
      _info = info;

      var messages = new List<Message>();
      foreach (var recipient in _info.Recipients)
      {
        var message = new Message();

        // Parts are rebuilt for every recipient, so each message owns its own parts, and the
        // position lookup runs once per recipient.
        CreateParts(message);

        message.Header = await CreateHeader(recipient);

        // One text part plus one part per attachment, so two attachments give 3; MessageCollection
        // hides incoming messages that have fewer parts than this count.
        message.Header.ExpectedPartCount = message.Parts.Count;

        if (!message.IsRequestingAcknowledge)
        {
          foreach (var part in message.Parts)
            part.Acknowledged.State = Flag.States.NotApplicable;
        }

        // SMS recipients get NotApplicable for received, opened and acknowledged, on top of the
        // acknowledge rule above.
        if (recipient.Type == Device.Types.Sms)
        {
          foreach (var part in message.Parts)
          {
            part.Received.State = Flag.States.NotApplicable;
            part.Opened.State = Flag.States.NotApplicable;
            part.Acknowledged.State = Flag.States.NotApplicable;
          }
        }

        messages.Add(message);
      }

      // Only the first tracking message is moved to the front; the rest keep recipient order.
      MoveTrackingMessageToFront(messages);

      return messages;
    }

    private static void MoveTrackingMessageToFront(List<Message> messages)
    {
      var message = messages.FirstOrDefault(m => m.IsTracking);
      if (message == null)
        return;

      messages.Remove(message);
      messages.Insert(0, message);
    }

    private async Task<MessageHeader> CreateHeader(Device recipient)
    {
      var header = new MessageHeader
      {
        Direction = Directions.Outgoing,
        Subject = _info.Subject,
        IsTracking = _info.IsTrackingEnabled,
        IsRequestingAcknowledge = _info.IsRequestingAcknowledge,
        Priority = _info.Priority,
      };

      if (_info.Sender != null)
        header.Sender = _info.Sender;

      if (recipient != null)
        header.Recipient = recipient;

      // The ETA is appended before the empty check, so a blank subject with an ETA becomes just "
      // (ETA: 5min)" instead of "<<Empty>>".
      await AppendEtaToSubject(recipient, header);

      if (string.IsNullOrEmpty(header.Subject))
        header.Subject = EMPTY_SUBJECT_STRING;

      return header;
    }

    private async Task AppendEtaToSubject(Device recipient, MessageHeader header)
    {
      // All conditions must hold; the null-conditional checks on recipient mean a null recipient
      // just skips the ETA.
      if (_info.IsTrackingEnabled && _trackingService != null && recipient?.Latitude != null && recipient?.Longitude != null)
      {
        header.IsTracking = _info.IsTrackingEnabled;

        var eta = await _trackingService.GetEta(new GpsPoint(recipient.Latitude.Value, recipient.Longitude.Value));
        if (eta?.DurationInSeconds != null)
        {
          var etaValueStr = eta.DurationInSeconds.Value.ToString();
          var units = "sec";
          // From 60 seconds up the value is shown in minutes, for example 45 gives "45sec" and 120
          // gives "2min".
          if ((eta.DurationInSeconds ?? 0) >= 60)
          {
            etaValueStr = (eta.DurationInSeconds.Value / 60).ToString();
            units = "min";
          }

          // If the factory reports an ETA already in the subject, its cleaned subject replaces the
          // original before the new ETA is added.
          if (TripUpdateFactory.ExtractEtaInSecondsFromSubject(header.Subject, out _, out var cleanSubject))
          {
            header.Subject = cleanSubject;
          }

          header.Subject += $" (ETA: {etaValueStr}{units})";
        }
      }
    }

    private void CreateParts(Message message)
    {
      // Numbering starts at 1 and the text part always takes it, so attachments are numbered from
      // 2.
      var partNumber = 1;

      var textPart = CreateTextPart();
      textPart.Number = partNumber++;
      message.AddPart(textPart);

      foreach (var attachment in _info.Attachments)
      {
        var fileMessagePart = CreateFilePart(attachment);
        fileMessagePart.Number = partNumber++;
        message.AddPart(fileMessagePart);
      }
    }

    private TextMessagePart CreateTextPart()
    {
      var part = new TextMessagePart
      {
        Text = _info.Body,
      };

      // A blank line is inserted only when there is body text, so an attachment-only message reads
      // just the suffix.
      if (_info.Attachments.Count >= 1)
      {
        if (!string.IsNullOrEmpty(part.Text))
          part.Text += "\r\n\r\n";
        if (_info.Attachments.Count == 1)
          part.Text += ATTACHMENT_SUFFIX;
        else
          part.Text += ATTACHMENTS_SUFFIX;
      }

      // Coordinates go after the attachment suffix, so they end the body.
      AppendCoordinatesToBody(part);

      // The placeholder applies only when neither body, suffix nor position added any text.
      if (string.IsNullOrEmpty(part.Text))
        part.Text = EMPTY_BODY_STRING;

      return part;
    }

    private void AppendCoordinatesToBody(TextMessagePart textPart)
    {
      if (_info.IsTrackingEnabled && _trackingService != null)
      {
        var point = _trackingService?.GetCurrentPosition();
        if (point?.IsUnknown == false)
        {
          if (TripUpdateFactory.ExtractPositionFromBody(textPart.Text, out _, out var cleanBody))
            textPart.Text = cleanBody;

          // Invariant formatting forces '.' as the decimal mark, so the comma between latitude and
          // longitude stays unambiguous under any culture.
          textPart.Text += System.FormattableString.Invariant($"\r\n\r\n{point.Latitude},{point.Longitude}");
        }
      }
    }

    private FileMessagePart CreateFilePart(Attachment attachment)
    {
      return new FileMessagePart
      {
        Attachment = attachment
      };
    }
  }
}
