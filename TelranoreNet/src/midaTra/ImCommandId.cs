/*
 * Identifiers for camera commands carried in instant messages. Movement and zoom each come as a
 * Pressed and Released pair, matching the start and stop methods of ICameraDriver. Undefined is
 * value 0, so it is the default.
 */
namespace Telranor.eNet.midaTra
{
    public enum ImCommandId
    {
        Undefined,
        LeftPressed,
        LeftReleased,
        RightPressed,
        RightReleased,
        UpPressed,
        UpReleased,
        DownPressed,
        DownReleased,
        ZoomOutPressed,
        ZoomOutReleased,
        ZoomInPressed,
        ZoomInReleased,
        Preset1Clicked,
        Preset2Clicked,
        Preset3Clicked,
        SetPreset1Clicked,
        SetPreset2Clicked,
        SetPreset3Clicked,
        SwitchCamera,
        GotoPercentage,
        GotoRelative,
        GotoAbsolute,
        VideoInfo
    }
}
