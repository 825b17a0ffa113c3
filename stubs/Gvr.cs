// Stand-in for the Google VR SDK (a device's SDK): the viewer with the device's head
// orientation, the head that follows it, and the reticle and gaze input as plain components.
using UnityEngine;
using UnityEngine.EventSystems;

public class GvrViewer : MonoBehaviour
{
    public static GvrViewer Instance { get; private set; }

    public bool VRModeEnabled { get; set; }

    /// <summary>The device's head orientation, which outlives scenes; the host program sets it.</summary>
    public static Quaternion HeadRotation { get; set; } = Quaternion.identity;

    void Awake()
    {
        Instance = this;
    }

    public void Recenter() => HeadRotation = Quaternion.identity;
}

public class GvrHead : MonoBehaviour
{
    public bool trackRotation = true;
    public Transform target;

    public Ray Gaze => new Ray(transform.position, transform.forward);

    void Update()
    {
        if (!trackRotation) return;
        var head = GvrViewer.HeadRotation;
        if (target == null)
        {
            transform.localRotation = head;
            return;
        }
        transform.rotation = target.rotation * head;
        transform.position = target.position;
    }
}

public class GvrReticle : MonoBehaviour
{
}

public class GazeInputModule : BaseInputModule
{
}

namespace Gvr.Internal
{
    public class ControllerState
    {
    }
}
