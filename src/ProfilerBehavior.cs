/*
 * Outside the editor, turns on Unity's profiler with binary logging to a fixed file name, and
 * turns it off on destroy.
 */
using UnityEngine;

public class ProfilerBehavior : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (!Application.isEditor)
        {
            Debug.Log("Starting profiler.");
            Profiler.logFile = "SynchroProfilingInfo";
            Profiler.enableBinaryLog = true;
            Profiler.enabled = true;
        }
	}

    void OnDestroy()
    {
        Profiler.enabled = false;
    }
}
