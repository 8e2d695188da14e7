using UnityEngine;

/// <summary>
/// Shows how far progressValue has come from startValue to endValue by scaling this object along x.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	public float startValue;
	public float endValue;
	public float progressValue;

	void Update()
	{
		Vector3 scale = transform.localScale;
		scale.x = Mathf.Clamp01((progressValue - startValue) / (endValue - startValue));
		transform.localScale = scale;
	}
}
