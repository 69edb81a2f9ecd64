// Stand-in for the load order that Windows gives Magick.NET's native library. Its Linux build
// carries its own copy of GLib; Mono opens native libraries with RTLD_GLOBAL, so once libgdiplus
// has brought in the system's GLib, the two copies clash and the process aborts. Opening the
// library first with RTLD_DEEPBIND, after libgdiplus, keeps its GLib calls inside it; Mono's own
// open later gets the same handle.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace ImageMagick
{
    internal static class MagickNativeLoader
    {
        private const int RTLD_LAZY = 1;
        private const int RTLD_DEEPBIND = 8;

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string fileName, int flags);

        [ModuleInitializer]
        internal static void Load()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                return;
            }
            new Bitmap(1, 1).Dispose();
            string arch = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();
            dlopen(Path.Combine(Path.GetDirectoryName(typeof(MagickNativeLoader).Assembly.Location),
                "libMagick.Native-Q8-" + arch + ".dll.so"), RTLD_LAZY | RTLD_DEEPBIND);
        }
    }
}
