/*
 * Draws a GUILayout panel listing key-bound behaviours and lets each key or click flip that
 * behaviour's enabled flag. OnGUI draws the panel and handles clicks, and Update polls keys for
 * the panel, each entry and quitting. Both read the same behaviours array, so a toggle from either
 * path shows in the next GUI pass.
 */
using UnityEngine;

[AddComponentMenu("Lab Assistants/Toggle Behaviour")]
public class ToggleBehaviour : MonoBehaviour
{
    [System.Serializable]
    public class BehaviourToggle
    {
        public KeyCode keyboardToggle;
        public Behaviour behaviour;
        public string instruction;
    }

    public string preInstruction = string.Empty;
    public string postInstruction = string.Empty;
    public Vector2 position;
    public Vector2 size;
    public bool relativePosition = true;

    public GUISkin skin;
    public BehaviourToggle[] behaviours;
    public bool showInstructions = true;
    public KeyCode selfToggle = KeyCode.F1;
    public bool clickable = true;
    public KeyCode appQuitKey = KeyCode.Escape;

    void OnGUI()
    {
        // No area is drawn when the panel is hidden or the list is empty.
        if (!showInstructions || behaviours.Length == 0)
            return;

        float x = position.x;
        float y = position.y;

        // Here position is a fraction of the free space, clamped to 0..1. For example, x 0.5 on an
        // 800-wide screen with size.x 200 gives 300, which centres the box.
        if (relativePosition)
        {
            x = Mathf.Clamp01(x);
            y = Mathf.Clamp01(y);
            x *= Screen.width - size.x;
            y *= Screen.height - size.y;
        }

        GUILayout.BeginArea(new Rect(x, y, size.x, size.y), skin.GetStyle("instruction"));

        if (this.preInstruction != string.Empty)
        {
            GUILayout.Label(this.preInstruction);
        }

        foreach (BehaviourToggle behaviourToggle in behaviours)
        {
            // Disabled behaviours are tinted grey. The colour is reset after the loop so later GUI
            // drawing isn't tinted.
            GUI.color = behaviourToggle.behaviour.enabled ? Color.white : Color.grey;

            if (clickable)
            {
                if (GUILayout.Button(string.Format("{0} {1}", behaviourToggle.keyboardToggle, behaviourToggle.instruction), skin.GetStyle("instructionLine")))
                {
                    behaviourToggle.behaviour.enabled = !behaviourToggle.behaviour.enabled;
                }
            }
            else
            {
                GUILayout.Label(string.Format("{0} {1}", behaviourToggle.keyboardToggle, behaviourToggle.instruction), skin.GetStyle("instructionLine"));
            }
        }

        GUI.color = Color.white;

        if (this.postInstruction != string.Empty)
        {
            GUILayout.Label(postInstruction);
        }

        GUILayout.EndArea();
    }

    void Update()
    {
        if (this.selfToggle != KeyCode.None && Input.GetKeyUp(selfToggle))
        {
            showInstructions = !showInstructions;
        }

        foreach (BehaviourToggle behaviourToggle in behaviours)
        {
            // Entries bound to KeyCode.None are skipped, since None is the lowest value.
            if (behaviourToggle.keyboardToggle > KeyCode.None && Input.GetKeyUp(behaviourToggle.keyboardToggle))
            {
                behaviourToggle.behaviour.enabled = !behaviourToggle.behaviour.enabled;
            }
        }

        if (appQuitKey != KeyCode.None && Input.GetKeyUp(appQuitKey))
        {
            Application.Quit();
        }
    }
}
