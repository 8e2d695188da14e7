/*
 * Eases a shown score toward PlayerDataManager's score each frame and draws it as a ten-digit,
 * zero-padded label across the top of the screen.
 */
using UnityEngine;

public class GameUIBehavior : MonoBehaviour
{
	public GUIStyle ScoreStyle;

	private int displayScore;
	private float floatDisplayScore;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		float trueScore = PlayerDataManager.Instance.PlayerScore;

		// Each frame closes 5% of the gap, so going from 0 toward 1000 shows 50 after one frame;
		// within 0.4 it snaps to the true score.
		floatDisplayScore = floatDisplayScore * 0.95f + trueScore * 0.05f;

		if(Mathf.Abs (floatDisplayScore - trueScore) < 0.4f)
		{
			floatDisplayScore = trueScore;
		}

		displayScore = (int)floatDisplayScore;
	}

	void OnGUI()
	{
		string scoreText = displayScore.ToString ("0000000000");

		GUI.Label (new Rect (0.0f, 0.0f, Screen.width, 50.0f), scoreText, ScoreStyle);
	}
}
