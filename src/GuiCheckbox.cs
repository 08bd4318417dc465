/*
 * A clickable toggle. Each frame it raycasts the mouse against its own collider and tints the
 * renderer while the mouse is over it. State flips only when both the press and the release happen
 * over the control. The State setter shows or hides the marker by enabling or disabling its
 * Widget.
 */
using UnityEngine;

[AddComponentMenu("GUI/Checkbox")]
public class GuiCheckbox : MonoBehaviour
{
    public GameObject marker;
    public Camera gameCamera;
    public Renderer guiRenderer;

    public Color colDefault = Color.white;
    public Color colHighlight = Color.grey;

    private bool state = false;
    public bool State
    {
        get {
            return this.state;
        }
        set {
            this.state = value;
            this.marker.GetComponent<Widget>().enabled = this.state;
        }
    }

    bool mouseDown = false;

    void Start()
    {
        if (gameCamera == null)
            gameCamera = Camera.main;
        if (guiRenderer == null)
            guiRenderer = renderer;
        // Re-applies the starting value through the setter so the marker's Widget matches it from
        // the first frame.
        this.State = state;
    }

    void Update()
    {
        RaycastHit hit;
        bool hovering = collider.Raycast(gameCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity);
        guiRenderer.material.color = hovering ? colHighlight : colDefault;

        if (hovering && Input.GetMouseButtonDown(0))
        {
            mouseDown = true;
            SoundRegistry.PlayOneShot("sfxButtonDown", 1f);
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (mouseDown && hovering)
            {
                State = !State;
            }
            // Cleared on every release, even one away from the control, so a press that drifts off
            // and is released elsewhere cannot toggle on a later release.
            mouseDown = false;
        }
    }
}
