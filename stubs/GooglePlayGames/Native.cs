// Stand-in for the Google Play Games plugin's native layer (GooglePlayGames.Native.PInvoke/Cwrapper): managed only, calls no native code; every request answers "not authorized" with no data.
using System;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }

    /// <summary>Owns a handle and releases it once through CallDispose.</summary>
    public abstract class BaseReferenceHolder : IDisposable
    {
        private HandleRef selfPointer;
        private bool disposed;

        protected BaseReferenceHolder(IntPtr pointer)
        {
            selfPointer = new HandleRef(this, pointer);
        }

        protected abstract void CallDispose(HandleRef selfPointer);

        protected HandleRef SelfPtr()
        {
            if (disposed)
                throw new InvalidOperationException("Attempted to use object after it was cleaned up");
            return selfPointer;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            CallDispose(selfPointer);
            selfPointer = new HandleRef(this, IntPtr.Zero);
            disposed = true;
        }
    }

    public class NativeVideoCapabilities
    {
        public static NativeVideoCapabilities FromPointer(IntPtr pointer)
        {
            return pointer.Equals(IntPtr.Zero) ? null : new NativeVideoCapabilities();
        }
    }
}

namespace GooglePlayGames.Native.Cwrapper
{
    public static class CommonErrorStatus
    {
        public enum ResponseStatus
        {
            Valid = 1,
            ErrorNotAuthorized = -3,
        }
    }

    public static class VideoManager
    {
        /// <summary>
        /// Empty in this stub, unlike the plugin, whose native call frees the response.
        /// </summary>
        public static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self)
        {
        }

        public static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self)
        {
            // Always "not authorized" in this stub, unlike the plugin, whose native call reports
            // the response's actual status.
            return CommonErrorStatus.ResponseStatus.ErrorNotAuthorized;
        }

        public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self)
        {
            return IntPtr.Zero;
        }
    }
}
