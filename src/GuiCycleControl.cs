/*
 * A numeric spinner with left and right arrow colliders. A click on an arrow, with press and
 * release both over it, steps CurrentValue down or up, wrapping within 0 to MaxValue − 1. The
 * label shows that value plus MinValue. Every accepted assignment calls the callback, including
 * the reassignments made when MaxValue or MinValue change.
 */
using UnityEngine;

public class GuiCycleControl : MonoBehaviour
{
    public delegate void ValueChanged(int newValue);

    public TextMesh valueLabel;
    public Collider left;
    public Collider right;

    public Color colDefault = Color.white;
    public Color colHighlight = Color.grey;

    bool mouseDownL = false;
    bool mouseDownR = false;

    private int maxValue;
    public int MaxValue
    {
        get { return this.maxValue; }
        set
        {
            this.maxValue = value;
            this.CurrentValue = this.currentValue;
        }
    }

    private int minValue;
    public int MinValue
    {
        get { return this.minValue; }
        set
        {
            this.minValue = value;
            this.CurrentValue = this.currentValue;
        }
    }

    private int currentValue;
    public int CurrentValue
    {
        get { return this.currentValue; }
        set
        {
            // With maxValue at 0 or below, assignments are ignored entirely, so MaxValue has to be
            // set before CurrentValue means anything.
            if (this.maxValue > 0)
            {
                // Wraps both ways: with maxValue 4, the value 4 becomes 0, and any negative
                // remainder, such as from −1, becomes maxValue − 1 = 3.
                this.currentValue = value % this.maxValue;
                if (this.currentValue < 0)
                {
                    this.currentValue = this.maxValue - 1;
                }
                this.UpdateLabel();
                if (this.valueCallback != null)
                {
                    this.valueCallback(currentValue);
                }
            }
        }
    }

    /// <summary>
    /// MinValue only offsets the number shown and does not bound CurrentValue.
    /// </summary>
    public int DisplayValue
    {
        get { return this.currentValue + this.minValue; }
    }

    private ValueChanged valueCallback;

    public void SetCallback(ValueChanged callback)
    {
        this.valueCallback = callback;
    }

    void Start()
    {
        this.UpdateLabel();
    }

    void Update()
    {
        RaycastHit hit;
        bool hoveringL = left.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity);
        bool hoveringR = right.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity);
        left.renderer.material.color = hoveringL ? colHighlight : colDefault;
        right.renderer.material.color = hoveringR ? colHighlight : colDefault;

        if (Input.GetMouseButtonDown(0))
        {
            if (hoveringL)
                mouseDownL = true;
            if (hoveringR)
                mouseDownR = true;
            if (hoveringL || hoveringR)
                SoundRegistry.PlayOneShot("sfxButtonDown", 1f);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (hoveringR && mouseDownR)
                CurrentValue = currentValue + 1;
            if (hoveringL && mouseDownL)
                CurrentValue = currentValue - 1;
            // Both flags are cleared on any release, so every step needs a fresh press over the
            // arrow.
            mouseDownL = mouseDownR = false;
        }
        this.UpdateLabel();
    }

    private void UpdateLabel()
    {
        this.valueLabel.text = this.DisplayValue.ToString();
    }
}
