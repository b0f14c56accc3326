// Stand-in for the phone's OpenGL ES binding (namespace OpenGLES), GL part: the gl calls and
// constants that the game uses, handed on to the system's OpenGL ES 1 library.
using System;
using System.Runtime.InteropServices;

namespace OpenGLES
{
  public static unsafe class gl
  {
    private const string Library = "libGLESv1_CM.so.1";

    public const int TRIANGLE_FAN = 0x0006;
    public const int DEPTH_BUFFER_BIT = 0x0100;
    public const int SRC_ALPHA = 0x0302;
    public const int ONE_MINUS_SRC_ALPHA = 0x0303;
    public const int LIGHTING = 0x0B50;
    public const int DEPTH_TEST = 0x0B71;
    public const int BLEND = 0x0BE2;
    public const int TEXTURE_2D = 0x0DE1;
    public const int AMBIENT = 0x1200;
    public const int DIFFUSE = 0x1201;
    public const int POSITION = 0x1203;
    internal const int UNSIGNED_BYTE = 0x1401;
    public const int FLOAT = 0x1406;
    public const int MODELVIEW = 0x1700;
    public const int PROJECTION = 0x1701;
    internal const int RGBA = 0x1908;
    public const int SMOOTH = 0x1D01;
    internal const int LINEAR = 0x2601;
    internal const int TEXTURE_MIN_FILTER = 0x2801;
    public const int TEXTURE_WRAP_S = 0x2802;
    public const int TEXTURE_WRAP_T = 0x2803;
    public const int REPEAT = 0x2901;
    public const int COLOR_BUFFER_BIT = 0x4000;
    public const int LIGHT0 = 0x4000;
    public const int LIGHT1 = 0x4001;
    public const int VERTEX_ARRAY = 0x8074;
    public const int TEXTURE_COORD_ARRAY = 0x8078;

    [DllImport(Library, EntryPoint = "glBindTexture")]
    public static extern void BindTexture(int target, uint texture);

    [DllImport(Library, EntryPoint = "glBlendFunc")]
    public static extern void BlendFunc(int sfactor, int dfactor);

    [DllImport(Library, EntryPoint = "glClear")]
    public static extern void Clear(int mask);

    [DllImport(Library, EntryPoint = "glClearColor")]
    public static extern void ClearColor(float red, float green, float blue, float alpha);

    [DllImport(Library, EntryPoint = "glClearDepthf")]
    public static extern void ClearDepthf(float depth);

    [DllImport(Library, EntryPoint = "glColor4f")]
    public static extern void Color4f(float red, float green, float blue, float alpha);

    [DllImport(Library, EntryPoint = "glDisable")]
    public static extern void Disable(int cap);

    [DllImport(Library, EntryPoint = "glDisableClientState")]
    public static extern void DisableClientState(int array);

    [DllImport(Library, EntryPoint = "glDrawArrays")]
    public static extern void DrawArrays(int mode, int first, int count);

    [DllImport(Library, EntryPoint = "glEnable")]
    public static extern void Enable(int cap);

    [DllImport(Library, EntryPoint = "glEnableClientState")]
    public static extern void EnableClientState(int array);

    [DllImport(Library, EntryPoint = "glFlush")]
    public static extern void Flush();

    [DllImport(Library, EntryPoint = "glFrustumf")]
    public static extern void Frustumf(float left, float right, float bottom, float top, float zNear, float zFar);

    [DllImport(Library, EntryPoint = "glGenTextures")]
    internal static extern void GenTextures(int n, out uint texture);

    [DllImport(Library, EntryPoint = "glLightfv")]
    public static extern void Lightfv(int light, int pname, float* parameters);

    [DllImport(Library, EntryPoint = "glLoadIdentity")]
    public static extern void LoadIdentity();

    [DllImport(Library, EntryPoint = "glMatrixMode")]
    public static extern void MatrixMode(int mode);

    [DllImport(Library, EntryPoint = "glOrthof")]
    public static extern void Orthof(float left, float right, float bottom, float top, float zNear, float zFar);

    [DllImport(Library, EntryPoint = "glRotatef")]
    public static extern void Rotatef(float angle, float x, float y, float z);

    [DllImport(Library, EntryPoint = "glShadeModel")]
    public static extern void ShadeModel(int mode);

    [DllImport(Library, EntryPoint = "glTexCoordPointer")]
    public static extern void TexCoordPointer(int size, int type, int stride, IntPtr pointer);

    [DllImport(Library, EntryPoint = "glTexImage2D")]
    internal static extern void TexImage2D(int target, int level, int internalFormat, int width, int height, int border, int format, int type, byte[] pixels);

    [DllImport(Library, EntryPoint = "glTexParameteri")]
    public static extern void TexParameteri(int target, int pname, int param);

    [DllImport(Library, EntryPoint = "glTranslatef")]
    public static extern void Translatef(float x, float y, float z);

    [DllImport(Library, EntryPoint = "glVertexPointer")]
    public static extern void VertexPointer(int size, int type, int stride, IntPtr pointer);

    [DllImport(Library, EntryPoint = "glViewport")]
    public static extern void Viewport(int x, int y, int width, int height);
  }
}
