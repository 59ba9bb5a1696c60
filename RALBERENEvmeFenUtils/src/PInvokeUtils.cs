/*
 * Loads a native library from a path, looks up an exported function by name, and wraps that
 * address as a delegate of type T.
 */
using System;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Utils
{
    public class PInvokeUtils
    {
        [DllImport( "Kernel32.dll" )]
        public static extern IntPtr LoadLibrary( string path );

        [DllImport( "Kernel32.dll" )]
        public static extern IntPtr GetProcAddress( IntPtr hModule, string procName );

        public static Delegate LoadFunction<T>( string dllPath, string functionName )
        {
            IntPtr hModule = LoadLibrary( dllPath );
            IntPtr functionAddress = GetProcAddress( hModule, functionName );
            // T must be a delegate type whose signature matches the native function.
            return Marshal.GetDelegateForFunctionPointer( functionAddress, typeof( T ) );
        }
    }
}
