using System;


namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// This class decodes and executes im commands
    /// </summary>
    internal class ImController
    {
        /// <summary>
        /// A message is a command only if it starts and ends with "|", for example
        /// "|GotoPercentage;50;40;0|".
        /// </summary>
        private const string IM_COMMAND_TERMINATOR = "|";
        private const char IM_COMMAND_SEPARATOR = ';';

        private IVideoContainerService _videoContainerService;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="videoContainerService"></param>
        public ImController(IVideoContainerService videoContainerService)
        {
            _videoContainerService = videoContainerService;
        }


        /// <summary>
        /// Decode the command part of a camera com command message
        /// </summary>
        /// <param name="text">The camera com command message</param>
        /// <returns></returns>
        public ImCommand DecodeCommand(string text)
        {
            ImCommand command = new ImCommand(ImCommandId.Undefined);

            // Text that does not start and end with "|" decodes to Undefined with no arguments. A
            // null text throws here.
            if (text.StartsWith(IM_COMMAND_TERMINATOR) && text.EndsWith(IM_COMMAND_TERMINATOR))
            {
                // Every "|" is removed, including any inside arguments, so arguments cannot
                // contain that character.
                text = text.Replace(IM_COMMAND_TERMINATOR, "");
                string[] split = text.Split(IM_COMMAND_SEPARATOR);

                string commandName = "";
                if (split.Length > 0) commandName = split[0];
                try
                {
                    // Enum.Parse ignores case here and also accepts numbers. SendCommand sends the
                    // numeric id, so "|3;…|" parses as id 3, and a number that is not a defined
                    // value still becomes that number.
                    command.Id = (ImCommandId)Enum.Parse(typeof(ImCommandId), commandName, true);
                }
                catch
                {
                    command.Id = ImCommandId.Undefined;
                }

                for (int i = 1; i < split.Length; i++)
                {
                    command.Arguments.Add(split[i]);
                }
            }

            return command;
        }


        /// <summary>
        /// Decode and execute the command part of a camera com command message
        /// </summary>
        /// <param name="message">The camera com command message</param>
        /// <returns>True if the command was understood and executed</returns>
        public bool ExecuteCommand(string message)
        {
            ImCommand command = DecodeCommand(message);
            return ExecuteCommand(command);
        }


        /// <summary>
        /// Execute a decoded camera command
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public bool ExecuteCommand(ImCommand command)
        {
            // Camera commands are routed to the video container, which chooses the target camera.
            // Only ids that are not listed return false.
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
                    _videoContainerService.ExecuteCameraImCommand(command);
                    break;
                case ImCommandId.SwitchCamera:
                    _videoContainerService.SwitchLocalCamera();
                    break;
                default:
                    // Command was not understood
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Encode and send a camera command
        /// </summary>
        /// <param name="command"></param>
        public void SendCommand(ImCommand command)
        {
            // Encodes as "|<numeric id>;arg1;arg2|". DecodeCommand must accept numbers for this to
            // round-trip, and an argument containing ";" or "|" would break the framing.
            string message = IM_COMMAND_TERMINATOR;
            message += ((int)command.Id).ToString();
            for (int index = 0; index < command.Arguments.Count; index++)
            {
                message += IM_COMMAND_SEPARATOR;
                message += command.Arguments[index];
            }
            message += IM_COMMAND_TERMINATOR;
            _videoContainerService.SendIm(message);
        }
    }
}
