// Stand-in for Play services' com.google.android.gms.tasks: the Task a Play services call hands
// back and its listeners. The stand-in's calls are answered at once and don't fail, so a task has
// succeeded when made: its success and completion listeners hear it on the UI thread after the
// current work, unless the activity they were added for has stopped by then (activity-scoped
// listeners go at onStop); failure listeners hear nothing.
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

        Task(Java.Lang.Object result)
        {
            this.result = result;
        }

        internal static Task FromResult(Java.Lang.Object result)
        {
            return new Task(result);
        }

        public Task AddOnSuccessListener(Activity activity, IOnSuccessListener listener)
        {
            Deliver(activity, () => listener.OnSuccess(result));
            return this;
        }

        public Task AddOnFailureListener(Activity activity, IOnFailureListener listener)
        {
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
