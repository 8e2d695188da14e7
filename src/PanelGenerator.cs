/*
 * At start, builds a grid of panel prefabs centred on this object, spaced PanelSize apart and
 * flipped 180° about X. Each panel is pushed deeper in z the closer it lies to the centre.
 */
using UnityEngine;

public class PanelGenerator : MonoBehaviour {

    public string PanelPrefab = "Worlds/Panel/Components/Panel";

    public int NumHorizontalPanels = 3;
    public int NumVerticalPanels = 3;
    public int GameFieldRange = 3;
    public float PanelSize = 5;

	// Use this for initialization
	void Start () {
        Object prefab = Resources.Load(PanelPrefab);

        // Float counters with a +0.1 bound include the end value, so 3 gives -3..3, seven panels
        // per row.
        for (float x = -NumHorizontalPanels; x < NumHorizontalPanels + 0.1f; ++x)
        {
            for (float y = -NumVerticalPanels; y < NumVerticalPanels + 0.1f; ++y)
            {
                float zOffset = 0;

                float Xabs = Mathf.Abs(x);
                float Yabs = Mathf.Abs(y);
                float distFromEdge = GameFieldRange - (Xabs > Yabs ? Xabs : Yabs);
                // Uses the larger axis distance: with range 3 the centre panel gets z 15 and the
                // ring at distance 3 gets 0.
                zOffset += distFromEdge * 5f;
                GameObject panel = Instantiate(prefab, new Vector3(x*PanelSize,y*PanelSize,zOffset), Quaternion.AngleAxis(180f,Vector3.right)) as GameObject;
                panel.transform.parent = this.transform;
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
