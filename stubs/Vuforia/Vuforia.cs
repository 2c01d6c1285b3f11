// Stand-in for Vuforia: the camera focus mode, the word behaviour base and the image-target tracking callback.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_CONTINUOUSAUTO }

        public static readonly CameraDevice Instance = new CameraDevice();

        /// <summary>
        /// Always returns true and changes nothing, whereas Vuforia returns false when the device
        /// cannot use the mode.
        /// </summary>
        public bool SetFocusMode(FocusMode mode) { return true; }
    }

    public class WordAbstractBehaviour : MonoBehaviour { }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, TRACKED }

        public Status CurrentStatus { get; private set; }
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public void RegisterTrackableEventHandler(ITrackableEventHandler h) { handlers.Add(h); }

        public void OnTrackerUpdate(Status newStatus)
        {
            Status prev = CurrentStatus;
            if (prev == newStatus) return;
            CurrentStatus = newStatus;
            foreach (ITrackableEventHandler h in handlers.ToArray()) h.OnTrackableStateChanged(prev, newStatus);
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour { }
}
