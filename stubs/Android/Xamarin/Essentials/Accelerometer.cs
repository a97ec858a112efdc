// Stand-in for Xamarin.Essentials' Accelerometer (the served package has no implementation for
// this platform): the stand-in phone's accelerometer, which reports a shake when the host shakes
// the phone (Phone.Shake) while it is monitoring, on the UI thread.
using System;

namespace Xamarin.Essentials
{
    public enum SensorSpeed
    {
        UI = 1
    }

    public static class Accelerometer
    {
        static readonly object gate = new object();
        static EventHandler shakeDetected;

        public static bool IsMonitoring { get; private set; }

        public static event EventHandler ShakeDetected
        {
            add
            {
                lock (gate)
                {
                    shakeDetected += value;
                }
            }
            remove
            {
                lock (gate)
                {
                    shakeDetected -= value;
                }
            }
        }

        public static void Start(SensorSpeed sensorSpeed)
        {
            if (IsMonitoring)
            {
                throw new InvalidOperationException("Accelerometer has already been started.");
            }
            IsMonitoring = true;
        }

        public static void Stop()
        {
            IsMonitoring = false;
        }

        // The phone is shaken: heard while monitoring.
        internal static void Shake()
        {
            EventHandler handlers;
            lock (gate)
            {
                handlers = IsMonitoring ? shakeDetected : null;
            }
            handlers?.Invoke(null, EventArgs.Empty);
        }

        // The app's process is gone.
        internal static void Reset()
        {
            lock (gate)
            {
                shakeDetected = null;
                IsMonitoring = false;
            }
        }
    }

    // A feature the device lacks; the stand-in phone has the ones the app uses.
    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
