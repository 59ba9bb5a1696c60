/*
 * Exposes the native WMVCore.dll entry point that creates a profile manager, returning its int
 * status and the manager through an out parameter.
 */
namespace DirectX.Capture {
    using System.Runtime.InteropServices;

    public sealed class WMLib {
        [DllImport("WMVCore.dll", EntryPoint="WMCreateProfileManager")]
        public static extern int WMCreateProfileManager(out IWMProfileManager ppProfileManager);
    }
}
