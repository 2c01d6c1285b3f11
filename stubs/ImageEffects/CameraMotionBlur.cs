// Stand-in for the standard image effects: the camera motion blur, switched on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class CameraMotionBlur : MonoBehaviour { }
}
