/*
 * Component exposing a log file name; its Start method has no body.
 */
using UnityEngine;

public class ProfilerDataRetriever : MonoBehaviour
{
    public string logName = "CameraTransitionLog.log";

    void Start()
    {
    }
}
