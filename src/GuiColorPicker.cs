/*
 * Builds a grid of colour swatches by cloning a template button for each entry of Colors, and lets
 * the player pick one by clicking it. Colors must be assigned before Update or CurrentValue are
 * used, because both walk the buttons array that its setter creates. On a mouse release over a
 * swatch, CurrentValue becomes that swatch's index. This restyles the swatches, plays the button
 * sound and passes the index to the callback given to SetCallback.
 */
using UnityEngine;

[AddComponentMenu("GUI/Colour Picker")]
public class GuiColorPicker : MonoBehaviour
{
    public delegate void ValueChanged(int newValue);

    public GameObject button;
    public int columns;
    public Vector2 offset;

    private Color[] colors;
    private ColorButton[] buttons;
    private int currentValue;
    private ValueChanged valueCallback;

    public int CurrentValue
    {
        get { return this.currentValue; }
        set
        {
            this.currentValue = value;
            for (int i = 0; i < this.buttons.Length; ++i)
            {
                // The selected swatch is scaled to 0.45 and tinted at 1.2 times its colour, the
                // others to 0.4 and 0.8 times, so an index outside the range leaves every swatch
                // dimmed.
                this.buttons[i].widget.Size = Vector2.one * (this.currentValue == i ? 0.45f : 0.4f);
                this.buttons[i].widget.Colour = this.buttons[i].col * (this.currentValue == i ? 1.2f : 0.8f);
            }
        }
    }

    public Color[] Colors
    {
        get { return this.colors; }
        set
        {
            this.colors = value;
            // Destroys the swatches from an earlier assignment, so reassigning replaces the grid
            // rather than stacking a second one.
            if (this.buttons != null)
            {
                foreach (var item in this.buttons)
                {
                    Destroy(item.widget.gameObject);
                }
            }

            int counter = 0;
            buttons = new ColorButton[this.colors.Length];
            for (int i = 0; i < this.colors.Length; ++i)
            {
                var newButton = (GameObject)Instantiate(this.button);
                newButton.transform.parent = this.transform;
                buttons[i] = new ColorButton(newButton, this.colors[i], i);
                // counter is the column (i modulo columns) and the row is floor(i / columns). With
                // 4 columns, index 5 lands in column 1, row 1, which is offset.x to the right and
                // offset.y down.
                newButton.transform.localPosition = Vector3.right * this.offset.x * counter + Vector3.down * this.offset.y * Mathf.Floor((float)i / this.columns);
                ++counter;
                counter %= this.columns;
                // Clones start out matching the picker's own active state.
                newButton.active = this.gameObject.active;
            }
            // The template stays in the scene but is hidden by disabling its Widget.
            this.button.GetComponent<Widget>().enabled = false;
        }
    }

    public void SetCallback(ValueChanged callback)
    {
        this.valueCallback = callback;
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            for (int i = 0; i < this.buttons.Length; ++i)
            {
                RaycastHit hit;

                if (this.buttons[i].collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
                {
                    this.CurrentValue = i;

                    SoundRegistry.PlayOneShot("sfxButtonDown", 1f);

                    if (this.valueCallback != null)
                    {
                        this.valueCallback(i);
                    }
                    
                    // Only the first swatch hit by the ray is taken.
                    break;
                }
            }
        }
    }

    [System.Serializable]
    public class ColorButton
    {
        public Widget widget;
        public Collider collider;
        public int idx;
        public Color col;

        public ColorButton(GameObject gameObject, Color color, int index)
        {
            this.widget = gameObject.GetComponent<Widget>();
            this.collider = gameObject.collider;
            this.idx = index;
            this.col = color;
            this.widget.Colour = color;
        }
    }
}
