/*
 * Sets this camera's rendering path to deferred lighting or forward from the player setting. It
 * does this at start and again whenever that setting changes, and unsubscribes on destroy.
 */
using UnityEngine;

public class CameraQualitySettings : MonoBehaviour {
    public static bool useDeferred;

	// Use this for initialization
	void Start () {
        var settings = PlayerDataManager.Instance.playerSettings;
        Camera camera = this.GetComponent<Camera>();
        camera.renderingPath = settings.UseDeferred ? RenderingPath.DeferredLighting : RenderingPath.Forward;
        PlayerDataManager.Instance.playerSettings.OnDeferredSettingChanged += DeferredRenderingChanged;
	}

    // Update is called once per frame
    void Update()
    {
	
	}

    void OnDestroy()
    {
        // Checked so teardown does not reach for a manager that no longer exists.
        if (PlayerDataManager.InstanceExists)
        {
            PlayerDataManager.Instance.playerSettings.OnDeferredSettingChanged -= DeferredRenderingChanged;
        }
    }

    void DeferredRenderingChanged()
    {
        Camera camera = this.GetComponent<Camera>();
        camera.renderingPath = PlayerDataManager.Instance.playerSettings.UseDeferred ? RenderingPath.DeferredLighting : RenderingPath.Forward;
    }


}
