// Stand-in for android.hardware.Camera (the old camera API): the phone's back camera, one user at
// a time, with the CAMERA permission. While its preview runs with a preview callback, the callback
// gets the frames (NV21, 640x480) of what the camera sees: a barcode the host holds up
// (Phone.Scan), drawn by ZXing.Net in the middle of a white picture, for a few frames. Frames come
// on the UI thread, the looper of the thread that opened the camera.
using System;
using Android.Content.PM;
using AndroidStandIn;
using ZXing;
using ZXing.Common;

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object
    {
        public interface IPreviewCallback
        {
            void OnPreviewFrame(byte[] data, Camera camera);
        }

        public sealed class Size : Java.Lang.Object
        {
            internal Size(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }

        public sealed class Parameters : Java.Lang.Object
        {
            internal Parameters()
            {
            }

            public Size PreviewSize { get; } = new Size(FrameWidth, FrameHeight);
        }

        const int FrameWidth = 640;
        const int FrameHeight = 480;
        // How many frames show a barcode held up, and how far apart.
        const int FramesShown = 3;
        const int FrameMillis = 100;

        static readonly object gate = new object();
        static Camera open;

        IPreviewCallback previewCallback;
        bool previewing;
        bool released;

        Camera()
        {
        }

        public static Camera Open()
        {
            if (Device.Application.CheckSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
            {
                throw new Java.Lang.RuntimeException("Fail to connect to camera service");
            }
            lock (gate)
            {
                if (open != null)
                {
                    throw new Java.Lang.RuntimeException("Fail to connect to camera service");
                }
                open = new Camera();
                return open;
            }
        }

        public Parameters GetParameters()
        {
            CheckReleased();
            return new Parameters();
        }

        public void SetPreviewCallback(IPreviewCallback cb)
        {
            CheckReleased();
            previewCallback = cb;
        }

        public void StartPreview()
        {
            CheckReleased();
            previewing = true;
        }

        public void StopPreview()
        {
            CheckReleased();
            previewing = false;
        }

        public void Release()
        {
            lock (gate)
            {
                released = true;
                previewing = false;
                previewCallback = null;
                if (open == this)
                {
                    open = null;
                }
            }
        }

        void CheckReleased()
        {
            if (released)
            {
                throw new Java.Lang.RuntimeException("Camera is being used after Camera.release() was called");
            }
        }

        // The host holds a barcode of text before the camera; false if no preview is running with
        // a callback to see it.
        internal static bool Show(string text)
        {
            Camera camera;
            lock (gate)
            {
                camera = open;
            }
            if (camera == null || !camera.previewing || camera.previewCallback == null)
            {
                return false;
            }
            byte[] frame = Frame(text);
            for (int i = 0; i < FramesShown; i++)
            {
                UiLooper.Instance.Post(() =>
                {
                    var callback = camera.previewing ? camera.previewCallback : null;
                    callback?.OnPreviewFrame((byte[])frame.Clone(), camera);
                }, i * FrameMillis, null);
            }
            return true;
        }

        // The NV21 frame: the grey picture (Y plane) then the colour planes (neutral).
        static byte[] Frame(string text)
        {
            var format = Format(text);
            bool square = format == BarcodeFormat.QR_CODE;
            var writer = new BarcodeWriterGeneric
            {
                Format = format,
                Options = new EncodingOptions { Width = square ? 320 : 480, Height = square ? 320 : 200, Margin = 0 }
            };
            if (square)
            {
                writer.Options.Hints[EncodeHintType.CHARACTER_SET] = "UTF-8";
            }
            BitMatrix matrix = writer.Encode(text);
            var frame = new byte[FrameWidth * FrameHeight * 3 / 2];
            for (int i = 0; i < FrameWidth * FrameHeight; i++)
            {
                frame[i] = 255;
            }
            for (int i = FrameWidth * FrameHeight; i < frame.Length; i++)
            {
                frame[i] = 128;
            }
            int left = (FrameWidth - matrix.Width) / 2, top = (FrameHeight - matrix.Height) / 2;
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    if (matrix[x, y] && left + x >= 0 && left + x < FrameWidth && top + y >= 0 && top + y < FrameHeight)
                    {
                        frame[(top + y) * FrameWidth + left + x] = 0;
                    }
                }
            }
            return frame;
        }

        // EAN-13 for 13 digits with a right check digit, CODE-128 for other short printable ASCII
        // text, else QR.
        static BarcodeFormat Format(string text)
        {
            if (text.Length == 13 && IsDigits(text) && CheckDigit(text.Substring(0, 12)) == text[12] - '0')
            {
                return BarcodeFormat.EAN_13;
            }
            bool printable = text.Length > 0 && text.Length <= 40;
            foreach (char c in text)
            {
                printable &= c >= ' ' && c <= '~';
            }
            return printable ? BarcodeFormat.CODE_128 : BarcodeFormat.QR_CODE;
        }

        static bool IsDigits(string text)
        {
            foreach (char c in text)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }

        static int CheckDigit(string twelve)
        {
            int sum = 0;
            for (int i = 0; i < 12; i++)
            {
                sum += (twelve[i] - '0') * (i % 2 == 0 ? 1 : 3);
            }
            return (10 - sum % 10) % 10;
        }

        // The app's process is gone: so is its hold on the camera.
        internal static void Reset()
        {
            lock (gate)
            {
                open = null;
            }
        }
    }
}
