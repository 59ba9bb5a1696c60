/*
 * Lists camera control commands: press and release pairs for each direction and for zoom, recall
 * and store for three presets, camera switching, three positioning modes and a video info request.
 */
using VelnoTor.Config;
using VelnoTor.Messages;
using ESdk = VelnoTor;

namespace Telranor.eNet.Video.Ptz
{
    public enum ImCommandId
    {
        /// <summary>
        /// Zero is reserved for Undefined, and the remaining members count up from here in order,
        /// so LeftPressed is 1 and VideoInfo is 23.
        /// </summary>
        Undefined = 0,
        LeftPressed, LeftReleased, RightPressed, RightReleased,
        UpPressed, UpReleased, DownPressed, DownReleased,
        ZoomOutPressed, ZoomOutReleased, ZoomInPressed, ZoomInReleased,
        Preset1Clicked, Preset2Clicked, Preset3Clicked,
        SetPreset1Clicked, SetPreset2Clicked, SetPreset3Clicked,
        SwitchCamera,
        GotoPercentage,
        GotoRelative,
        GotoAbsolute,
        VideoInfo
    }
}
