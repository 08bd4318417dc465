/*
 * Drives the sprite customisation screen. Three cycle controls and a colour picker choose the
 * wisp's wings, trail, flare and colour. Each choice is saved to PlayerPrefs and applied to
 * Wisp.instance at once. The picker's colours and callback are set once in Awake, while every
 * OnEnable reloads the ranges and saved values and disables the controls in the demo.
 */
using UnityEngine;

[AddComponentMenu("GUI/Customize Sprite")]
public class GuiCustomizeSprite : MonoBehaviour
{
    public GuiCycleControl cycleWings;
    public GuiCycleControl cycleFlare;
    public GuiCycleControl cycleTrail;
    public GuiColorPicker pickerColor;
    public GuiSwitchSeason cycleSeasons;
    
    public GameObject demoWarning;

    public Transform spriteTarget;

    public TextMesh nextUnlock;
    public TextMesh nextUnlockShadow;
    public TextMesh nextUnlockLabelShadow;

    private void Awake()
    {
        this.nextUnlockLabelShadow.renderer.material.color = Color.black;
        this.nextUnlockShadow.renderer.material.color = Color.black;
        this.pickerColor.Colors = Wisp.instance.colors;
        this.pickerColor.SetCallback(SetColor);
    }

    void Update()
    {
    
    }

    private void OnEnable()
    {
        RefreshGUI();
    }
    private void RefreshGUI()
    {
        this.demoWarning.active = GameSession.Demo;
        int nextSpriteUnlock = Arena.NextSpriteUnlock;
        int nextSeasonUnlock = Arena.NextSeasonUnlock;
        // Shows the nearer of the next season unlock and ten times the next sprite unlock. With
        // nextSpriteUnlock 3 and nextSeasonUnlock 25 the shown count is min(25, 30) = 25.
        SetUnlockCount(Mathf.Min(nextSeasonUnlock, nextSpriteUnlock * 10));

        this.cycleWings.enabled = !GameSession.Demo;
        this.cycleWings.MinValue = 1;
        // Offers no more variants than nextSpriteUnlock, capped by how many exist. With 2 and 5
        // existing variants the values are 0 and 1, shown as 1 and 2 because MinValue is 1.
        this.cycleWings.MaxValue = Mathf.Min(nextSpriteUnlock, ObjectRegistry.GetVariantCount("WispWing"));
        // The saved value is loaded before SetCallback, so the first enable saves nothing. A later
        // enable re-runs the SetWings set earlier, which rewrites the same value. A stored value
        // at or above the maximum is wrapped by the control's modulo.
        this.cycleWings.CurrentValue = PlayerPrefs.GetInt("DitW_WispWing");
        this.cycleWings.SetCallback(SetWings);

        this.cycleTrail.enabled = !GameSession.Demo;
        this.cycleTrail.MinValue = 1;
        this.cycleTrail.MaxValue = Mathf.Min(nextSpriteUnlock, ObjectRegistry.GetVariantCount("WispTrail"));
        this.cycleTrail.CurrentValue = PlayerPrefs.GetInt("DitW_WispTrail");
        this.cycleTrail.SetCallback(SetTrail);

        this.cycleFlare.enabled = !GameSession.Demo;
        this.cycleFlare.MinValue = 1;
        this.cycleFlare.MaxValue = Mathf.Min(nextSpriteUnlock, ObjectRegistry.GetVariantCount("WispFlare"));
        this.cycleFlare.CurrentValue = PlayerPrefs.GetInt("DitW_WispFlare");
        this.cycleFlare.SetCallback(SetFlare);

        this.pickerColor.enabled = !GameSession.Demo;
        // Setting the picker's CurrentValue only restyles the swatches, so SetColor runs only on a
        // click.
        this.pickerColor.CurrentValue = PlayerPrefs.GetInt("DitW_WispColor");

        this.cycleSeasons.enabled = !GameSession.Demo;
    }


    private void SetWings(int index)
    {
        PlayerPrefs.SetInt("DitW_WispWing", index);
        PlayerPrefs.Save();
        Wisp.instance.UpdateWing();
    }

    private void SetTrail(int index)
    {
        PlayerPrefs.SetInt("DitW_WispTrail", index);
        PlayerPrefs.Save();
        Wisp.instance.UpdateTrail();
    }

    private void SetFlare(int index)
    {
        PlayerPrefs.SetInt("DitW_WispFlare", index);
        PlayerPrefs.Save();
        Wisp.instance.UpdateFlare();
    }

    private void SetColor(int index)
    {
        PlayerPrefs.SetInt("DitW_WispColor", index);
        PlayerPrefs.Save();
        Wisp.instance.UpdateColor();
    }

    private void SetUnlockCount(int count)
    {
        // The count is hidden once it exceeds Arena.MaxUnlockCount.
        this.nextUnlock.gameObject.SetActiveRecursively(count <= Arena.MaxUnlockCount);
        this.nextUnlockShadow.text = this.nextUnlock.text = count.ToString();
    }
}
