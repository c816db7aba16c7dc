// Stand-in for the FMOD low-level wrapper types the game uses (RESULT, StringWrapper): no native library.
using System;
using System.Runtime.InteropServices;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE
    }

    // A pointer to a UTF-8 string owned by FMOD, read as a string (blittable, as in FMOD).
    public struct StringWrapper
    {
        IntPtr nativeUtf8Ptr;

        internal StringWrapper(IntPtr ptr)
        {
            nativeUtf8Ptr = ptr;
        }

        public static implicit operator string(StringWrapper fstring)
        {
            if (fstring.nativeUtf8Ptr == IntPtr.Zero)
            {
                return "";
            }
            return Marshal.PtrToStringUTF8(fstring.nativeUtf8Ptr);
        }
    }
}
