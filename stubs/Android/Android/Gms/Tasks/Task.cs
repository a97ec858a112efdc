// Stand-in for Play services' com.google.android.gms.tasks: the Task a Play services call hands
// back and its listeners. The stand-in's calls are answered at once, so a task is complete when
// made; its listeners hear the outcome on the UI thread after the current work, unless the activity
// they were added for has stopped by then (activity-scoped listeners go at onStop).
using System;
using Android.App;
using AndroidStandIn;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener
    {
        void OnFailure(Java.Lang.Exception e);
    }

    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public class Task : Java.Lang.Object
    {
        readonly Java.Lang.Object result;
        readonly Java.Lang.Exception exception;

        Task(Java.Lang.Object result, Java.Lang.Exception exception)
        {
            this.result = result;
            this.exception = exception;
        }

        internal static Task FromResult(Java.Lang.Object result)
        {
            return new Task(result, null);
        }

        internal static Task FromException(Java.Lang.Exception exception)
        {
            return new Task(null, exception);
        }

        public Task AddOnSuccessListener(Activity activity, IOnSuccessListener listener)
        {
            if (exception == null)
            {
                Deliver(activity, () => listener.OnSuccess(result));
            }
            return this;
        }

        public Task AddOnFailureListener(Activity activity, IOnFailureListener listener)
        {
            if (exception != null)
            {
                Deliver(activity, () => listener.OnFailure(exception));
            }
            return this;
        }

        public Task AddOnCompleteListener(Activity activity, IOnCompleteListener listener)
        {
            Deliver(activity, () => listener.OnComplete(this));
            return this;
        }

        static void Deliver(Activity activity, Action call)
        {
            UiLooper.Instance.Post(() =>
            {
                if (activity.LifeState < Activity.State.Stopped)
                {
                    call();
                }
            }, 0, null);
        }
    }
}
