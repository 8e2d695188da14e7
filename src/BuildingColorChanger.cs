/*
 * Every frame, tints the glow of each child renderer that uses the building shader. The colour
 * runs from green through yellow to red as world difficulty rises from the persistent difficulty
 * toward 100.
 */
using UnityEngine;

public class BuildingColorChanger : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            if (r.material.shader.name == "Custom/BuildingShader")
            {
                float WorldDifficulty = GameFieldManagerBehavior.WorldDifficulty;
                float PersistentDifficulty = PlayerDataManager.Instance.PersistantDifficulty;
                WorldDifficulty -= PersistentDifficulty;
                // Normalizes to 0..1 over the span from persistent difficulty to 100. With
                // persistent 20 and world 60 this gives 40/80 = 0.5, so green and red are both 1
                // (yellow).
                WorldDifficulty /= (100 - PersistentDifficulty);
                Color LerpColor = Color.black;
                // Green
                if (WorldDifficulty <= 0.5f)
                {
                    LerpColor.g = 1;
                    LerpColor.r = WorldDifficulty*2;
                }
                // Red
                else
                {
                    // Above 0.5, green fades linearly to 0 at 1.0 while red stays full.
                    LerpColor.g = 2 - 2 * WorldDifficulty;
                    LerpColor.r = 1;
                }
                r.material.SetColor("_GlowColor", LerpColor);
            }
        }
	}
}
