/*
 * Calls the subclass's Init at Start with the field manager found above it.
 */
using UnityEngine;

public abstract class GameFieldObject : MonoBehaviour
{
	public abstract void Init(GameFieldManagerBehavior Base);

	public void Start()
	{
		Init(GameFieldManagerBehavior.GetWorldRoot(gameObject));
	}
}
