// Stand-in for the NDI library's .NET binding (NewTek.NDI.Finder, Source, UTF): the source finder of
// the PTZ camera driver. There is no NDI discovery here, so the finder announces no sources.
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text;

namespace NewTek.NDI
{
    public class Source
    {
        public Source(string name)
        {
            Name = name;
            // An NDI name reads "HOST (stream)".
            int bracket = name?.IndexOf(" (", StringComparison.Ordinal) ?? -1;
            string host = bracket > 0 ? name.Substring(0, bracket) : name;
            if (!string.IsNullOrEmpty(host))
                Uri = new UriBuilder("ndi", host.ToLowerInvariant()).Uri;
        }

        public string Name { get; }

        public Uri Uri { get; }
    }

    public class Finder : IDisposable
    {
        public Finder(bool showLocalSources = false, string[] groups = null, string[] extraIps = null)
        {
        }

        public ObservableCollection<Source> Sources { get; } = new ObservableCollection<Source>();

        public void Dispose()
        {
            Sources.Clear();
        }
    }

    public static class UTF
    {
        /// <summary>Copies the string into unmanaged memory as NUL-terminated UTF-8; the caller frees it with Marshal.FreeHGlobal.</summary>
        public static IntPtr StringToUtf8(string managedString)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(managedString ?? string.Empty);
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, buffer, bytes.Length);
            Marshal.WriteByte(buffer, bytes.Length, 0);
            return buffer;
        }
    }
}
