// Stand-in for Iocomp.Licensing (not served by any registry). The graphs register a placeholder
// key; the stand-in keeps it and checks none.
using System;
using System.Collections.Generic;

namespace Iocomp.Licensing
{
    public static class IocompLicenseProvider
    {
        private static readonly Dictionary<Type, string> Keys = new Dictionary<Type, string>();

        public static void AddLicenseKey(Type type, string key)
        {
            lock (Keys)
            {
                Keys[type] = key;
            }
        }
    }
}
