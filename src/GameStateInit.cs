/*
 * Makes sure a GameState exists by instantiating the prefab on Awake when none is present, then on
 * the first LateUpdate posts postEvent if it is non-empty and destroys itself.
 */
using UnityEngine;

public class GameStateInit : MonoBehaviour
{
    public GameObject gameStatePrefab;

    public string postEvent;

    private void Awake()
    {
        if (GameState.Instance == null)
        {
            Instantiate(this.gameStatePrefab);
            GameState.Instance.name = "GameState";
        }
    }

    void LateUpdate()
    {
        if (this.postEvent.Length > 0)
        {
            GameState.Event(this.postEvent);
        }
        Destroy(this.gameObject);
    }
}
