/*
 * Holds one menu entry: its label, its callback and data, and the materials that show its state.
 * GameMenu calls Init once, then SetSelected or SetUnselected and SetAlpha each frame, and starts
 * Activate as a coroutine when the entry is chosen.
 */
using System.Collections;
using UnityEngine;

public class GameMenuItem : MonoBehaviour
{
	public string MenuItemText;
	public GUIStyle TextStyle;

	public Material UnselectedMaterial, SelectedMaterial, UnavailableMaterial;
	
	public delegate void MenuCallback(object data);
	private MenuCallback cb;
	private object cbData;

	/// <summary>
	/// Tracks the current material, so the per-frame calls only swap materials when the state
	/// changes.
	/// </summary>
	private bool selected;

	public bool available = true;

	void Start() {}

	void Update() {}
	
	public void Init(MenuCallback callback, object callbackData)
	{
		cb = callback;
		cbData = callbackData;
		gameObject.name = "MenuItem \'" + MenuItemText + "\'";
		
		TextMesh t = GetComponentInChildren<TextMesh>();
		if (t != null)
		{
			t.text = MenuItemText;
		}
		
		if (!available)
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				if (r.name == "Model")
				{
					r.material = UnavailableMaterial;
				}
			}
		}
	}
	
	public IEnumerator Activate()
	{
		if (!available)
		{
			yield break;
		}
		// Waits one frame, so the callback runs on the next frame rather than inside the current
		// one.
		yield return null;
		cb(cbData);
	}

	public void SetSelected()
	{
		// Unavailable items skip this and keep the UnavailableMaterial set in Init.
		if (available && !selected)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Renderer r = transform.GetChild(i).renderer;
				if (r != null && r.name == "Model")
				{			
					r.material = SelectedMaterial;
				}
			}
			
			selected = true;
		}
	}

	public void SetUnselected()
	{
		if (available && selected)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Renderer r = transform.GetChild(i).renderer;
				if (r != null && r.name == "Model")
				{
					r.material = UnselectedMaterial;
				}
			}
			selected = false;
		}
	}

	public void SetAlpha(float alpha)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Renderer r = transform.GetChild(i).renderer;
			
			// Model renderers take the alpha through a shader float, and MenuText renderers take
			// it through the alpha of a white _Color.
			if (r != null && r.name == "Model")
			{			
				r.material.SetFloat("_Alpha", alpha);
			}
			else if (r != null && r.name == "MenuText")
			{		
				Color newColor = Color.white;
				newColor.a = alpha;
				r.material.SetColor("_Color", newColor);
			}
		}
	}
}
