// Stand-in for System.Runtime.InteropServices.NativeLibrary: the native library loader that .NET
// Framework lacks. No native library is on this machine, so nothing is loaded and no module is
// found, as when the DLL is missing.
using System;

namespace System.Runtime.InteropServices
{
    public static class NativeLibrary
    {
        public static IntPtr Load(string libraryPath)
        {
            throw new DllNotFoundException(libraryPath);
        }

        public static bool TryLoad(string libraryPath, out IntPtr handle)
        {
            handle = IntPtr.Zero;
            return false;
        }

        // The handle of a module already loaded into the process (DlssController.IsModuleLoaded);
        // zero, as none is.
        public static IntPtr GetModuleHandle(string moduleName)
        {
            return IntPtr.Zero;
        }
    }
}
