/*
 * Turns remote-control text messages into ImCommand objects, runs them, and builds outgoing
 * messages in the same framing. DecodeCommand parses the text and ExecuteCommand dispatches the
 * result. Movement, zoom, preset and goto commands go to the video service's
 * ExecuteCameraImCommand, and SwitchCamera goes to SwitchLocalCamera. SendCommand writes the
 * numeric id and the arguments between '|' markers, separated by ';'.
 */
using System;
using Telranor.eNet.Video.Services;


namespace Telranor.eNet.Video.Ptz
{
    class ImController
    {
        const string IM_COMMAND_TERMINATOR = "|";
        const char IM_COMMAND_SEPARATOR = ';';

        IVideoService _videoService;

        public ImController(IVideoService videoService)
        {
            _videoService = videoService;
        }

        public ImCommand DecodeCommand(string text)
        {
            ImCommand command = new ImCommand(ImCommandId.Undefined);
            
            // Text that is not wrapped in '|' at both ends returns an Undefined command with no
            // arguments. Every '|' is removed before splitting, including inner ones.
            if ((text.StartsWith("|") == true) && (text.EndsWith("|") == true))
            {
                text = text.Replace("|", "");

                // Example: "|GotoPercentage;10;20;50|" gives the id GotoPercentage and the
                // arguments "10", "20" and "50". Empty segments stay as empty arguments.
                string[] parts = text.Split(IM_COMMAND_SEPARATOR);

                string idText = "";
                if (parts.Length > 0)
                {
                    idText = parts[0];
                }

                try
                {
                    // Enum.Parse ignores case and also accepts numeric strings, which is how the
                    // numbers written by SendCommand decode back. An empty or unknown name throws
                    // and leaves the id Undefined.
                    command.Id = (ImCommandId)Enum.Parse(typeof(ImCommandId), idText, true);
                }
                catch
                {
                    command.Id = ImCommandId.Undefined;
                }

                for (int i = 1; i < parts.Length; ++i)
                {
                    command.Arguments.Add(parts[i]);
                }
            }

            return command;
        }

        public bool ExecuteCommand(string message)
        {
            ImCommand command = DecodeCommand(message);
            return ExecuteCommand(command);
        }

        /// <summary>
        /// Returns true only for ids it forwards. Undefined and any other id return false and do
        /// nothing.
        /// </summary>
        public bool ExecuteCommand(ImCommand command)
        {
            switch (command.Id)
            {
                case ImCommandId.LeftPressed:
                case ImCommandId.LeftReleased:
                case ImCommandId.RightPressed:
                case ImCommandId.RightReleased:
                case ImCommandId.UpPressed:
                case ImCommandId.UpReleased:
                case ImCommandId.DownPressed:
                case ImCommandId.DownReleased:
                case ImCommandId.ZoomOutPressed:
                case ImCommandId.ZoomOutReleased:
                case ImCommandId.ZoomInPressed:
                case ImCommandId.ZoomInReleased:
                case ImCommandId.Preset1Clicked:
                case ImCommandId.Preset2Clicked:
                case ImCommandId.Preset3Clicked:
                case ImCommandId.SetPreset1Clicked:
                case ImCommandId.SetPreset2Clicked:
                case ImCommandId.SetPreset3Clicked:
                case ImCommandId.GotoPercentage:
                case ImCommandId.GotoRelative:
                case ImCommandId.GotoAbsolute:
                    _videoService.ExecuteCameraImCommand(command);
                    break;
                case ImCommandId.SwitchCamera:
                    _videoService.SwitchLocalCamera();
                    break;
                default:
                    return false;
            }

            return true;
        }

        public void SendCommand(ImCommand command)
        {
            string message = IM_COMMAND_TERMINATOR;

            message += ((int)command.Id).ToString();

            // Arguments are written as they are, so an argument containing ';' or '|' would be
            // split or stripped on decoding.
            for (int i = 0; i < command.Arguments.Count; ++i)
            {
                message += IM_COMMAND_SEPARATOR;
                message += command.Arguments[i];
            }

            message += IM_COMMAND_TERMINATOR;

            _videoService.SendIm(message);
        }
    }
}
