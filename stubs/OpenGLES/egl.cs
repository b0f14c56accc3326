// Stand-in for the phone's OpenGL ES binding (namespace OpenGLES), EGL part: the handle types and
// the egl calls that the game makes, handed on to the system's EGL library.
using System;
using System.Runtime.InteropServices;

namespace OpenGLES
{
  public struct EGLDisplay { public IntPtr Handle; }
  public struct EGLSurface { public IntPtr Handle; }
  public struct EGLConfig { public IntPtr Handle; }

  public struct EGLContext
  {
    public IntPtr Handle;
    public static readonly EGLContext None = new EGLContext();
  }

  public struct EGLNativeDisplayType
  {
    public IntPtr Handle;
    public static readonly EGLNativeDisplayType Default = new EGLNativeDisplayType();
  }

  public static class egl
  {
    private const string Library = "libEGL.so.1";

    public const int DONT_CARE = -1;
    public const int WINDOW_BIT = 0x0004;
    public const int BLUE_SIZE = 0x3022;
    public const int GREEN_SIZE = 0x3023;
    public const int RED_SIZE = 0x3024;
    public const int DEPTH_SIZE = 0x3025;
    public const int STENCIL_SIZE = 0x3026;
    public const int SURFACE_TYPE = 0x3033;
    public const int NONE = 0x3038;

    [DllImport(Library, EntryPoint = "eglGetDisplay")]
    public static extern EGLDisplay GetDisplay(EGLNativeDisplayType displayId);

    [DllImport(Library, EntryPoint = "eglInitialize")]
    public static extern bool Initialize(EGLDisplay display, out int major, out int minor);

    [DllImport(Library, EntryPoint = "eglChooseConfig")]
    public static extern bool ChooseConfig(EGLDisplay display, int[] attribList, [Out] EGLConfig[] configs, int configSize, out int numConfig);

    [DllImport(Library, EntryPoint = "eglCreateWindowSurface")]
    public static extern EGLSurface CreateWindowSurface(EGLDisplay display, EGLConfig config, IntPtr window, int[] attribList);

    [DllImport(Library, EntryPoint = "eglCreateContext")]
    public static extern EGLContext CreateContext(EGLDisplay display, EGLConfig config, EGLContext shareContext, int[] attribList);

    [DllImport(Library, EntryPoint = "eglMakeCurrent")]
    public static extern bool MakeCurrent(EGLDisplay display, EGLSurface draw, EGLSurface read, EGLContext context);

    [DllImport(Library, EntryPoint = "eglSwapBuffers")]
    public static extern bool SwapBuffers(EGLDisplay display, EGLSurface surface);

    [DllImport(Library, EntryPoint = "eglDestroySurface")]
    public static extern bool DestroySurface(EGLDisplay display, EGLSurface surface);

    [DllImport(Library, EntryPoint = "eglDestroyContext")]
    public static extern bool DestroyContext(EGLDisplay display, EGLContext context);

    [DllImport(Library, EntryPoint = "eglTerminate")]
    public static extern bool Terminate(EGLDisplay display);
  }
}
