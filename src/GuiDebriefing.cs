/*
 * Runs the end-of-level results screen. DebriefShow activates the panel, pans the camera to the
 * cottage's end view and fills in the level name, number, moves against par and the berry icon. It
 * then scores the stars and announces any unlock. The stars grow in one by one, and as each
 * finishes it bumps the star total shown. Update fades a sepia effect in while Arena reports a
 * debrief and this panel has been shown, and fades it out otherwise.
 */
using UnityEngine;

[AddComponentMenu("GUI/Debriefing")]
public class GuiDebriefing : MonoBehaviour
{
    public GameObject debrief;
    public GameObject berry;
    public GameObject berryShadow;
    public GameObject[] stars;

    public TextMesh levelNumber;
    public TextMesh levelNumberShadow;
    public TextMesh levelName;
    public TextMesh message;
    public TextMesh messageShadow;

    public TextMesh textMoves;
    public TextMesh textPar;

    public TextMesh textUnlocked;
    public TextMesh textUnlockedShadow;

    public TextMesh starNumber;
    public TextMesh starNumberShadow;

    public GuiItem menu;
    public GuiItem retry;
    public GuiItem next;

    public SepiaToneEffect sepia = null;

    public Color colNumber = Color.white;
    public Color colNumberShadow = Color.white;
    public Color colName = Color.white;
    public Color colMessage = Color.white;
    public Color colShadow = Color.white;

    private bool useSepia;

    public void DebriefShow()
    {
        this.debrief.SetActiveRecursively(true);
        this.useSepia = true;
        if (this.sepia != null)
            this.sepia.enabled = true;
        
        Arena.Instance.CameraLook.CameraPan(HexTile.cottage.endCamera, HexTile.cottage.endCameraTarget);
        
        SetLevelName(Arena.Instance.CurrentLevelData.levelName);
        SetLevelNumber(Arena.Instance.CurrentLevel + 1);
        SetMoves(Arena.Instance.Moves, Arena.Instance.CurrentLevelData.par);
        // The berry shadow shows when the level has any berries, and the filled berry when at
        // least one was collected.
        SetBerry(Arena.Instance.BerriesLevelCount > 0, Arena.Instance.BerriesCollectedCount > 0);

        // One star for finishing, one for moves at or under par, and one for collecting every
        // berry. For example, 12 moves on par 10 with all berries gives 2. A level with no berries
        // compares 0 with 0 and earns that star.
        int stars = 1;
        if (Arena.Instance.Moves <= Arena.Instance.CurrentLevelData.par)
        {
            ++stars;
        }
        if (Arena.Instance.BerriesLevelCount == Arena.Instance.BerriesCollectedCount)
        {
            ++stars;
        }
        SetStars(stars);

        if (Arena.Instance.UnlockSpritePart)
        {
            SetUnlock("Unlocked a\nNew Sprite!");
        }
        else if (Arena.Instance.UnlockSeason)
        {
            SetUnlock("Unlocked a\nNew Season!");
        }
        else
        {
            SetUnlock(string.Empty);
        }
        // Pops the unlock text in from zero scale after a one second delay.
        iTween.ScaleFrom(textUnlocked.gameObject, iTween.Hash("scale", Vector3.zero, "delay", 1f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
    }

    public void DebriefHide()
    {
        // Returns early when the panel is already hidden, so the camera pan is not cleared again.
        if (!this.debrief.active)
            return;

        this.debrief.SetActiveRecursively(false);
        this.useSepia = false;

        // Clearing the pan is skipped when there is no cottage.
        if (HexTile.cottage != null) Arena.Instance.CameraLook.CameraPanClear(HexTile.cottage.endCamera, HexTile.cottage.endCameraTarget);
    }

    private void NextLevel()
    {
        Arena.Instance.Retry = false;
        // Clearing IsDebrief also makes Update fade the sepia out.
        Arena.Instance.IsDebrief = false;
    }

    private void RetryLevel()
    {
        Arena.Instance.Retry = true;
        Arena.Instance.IsDebrief = false;
    }

    public void SetBerry(bool hasBerry, bool berryCollected)
    {
        this.berryShadow.active = hasBerry;
        this.berry.active = berryCollected;
    }

    public void SetLevelName(string name)
    {
        this.levelName.text = name;
        this.levelName.renderer.material.color = colName;
    }

    public void SetLevelNumber(int number)
    {
        this.levelNumberShadow.text = this.levelNumber.text = number.ToString();
        this.levelNumber.renderer.material.color = this.colNumber;
        this.levelNumberShadow.renderer.material.color = this.colNumberShadow;
    }

    public void SetMessage(string messageString)
    {
        this.messageShadow.text = this.message.text = messageString;
        this.message.renderer.material.color = colMessage;
        this.messageShadow.renderer.material.color = colShadow;
    }

    public void SetUnlock(string unlockMessage)
    {
        textUnlocked.text = textUnlockedShadow.text = unlockMessage;
        textUnlocked.renderer.material.color = colMessage;
        textUnlockedShadow.renderer.material.color = colShadow;
    }

    private void SetStarCount(int starCount)
    {
        this.starNumberShadow.text = this.starNumber.text = starCount.ToString();
    }

    private void SetStarCountNudge(int starCount)
    {
        SetStarCount(starCount);
        iTween.PunchScale(starNumber.gameObject, Vector3.one * 0.1f, 0.1f);
    }

    public void SetStars(int starCount)
    {
        switch (starCount)
        {
            case 1:
                this.SetMessage("Well done!");
                break;
            case 2:
                this.SetMessage("Excellent!");
                break;
            case 3:
                this.SetMessage("Perfect!");
                break;
            default:
                this.SetMessage("How?!");
                break;
        }

        // next is TotalStars minus this level's stars, and star i reports next + i + 1 when its
        // animation ends. With TotalStars 20 and 3 stars the counter shows 18, 19 and then 20.
        int next = Arena.TotalStars;
        next -= starCount;


        // Shows this level's count first, and the nudges then replace it with the running totals.
        SetStarCount(starCount);
        for (int i = 0; i < this.stars.Length; ++i)
        {
            // Every star is reset to zero scale, and only the earned ones are enabled and grown
            // back.
            this.stars[i].renderer.enabled = i < starCount;
            stars[i].transform.localScale = Vector3.zero;
            if (i < starCount)
            {
                // Staggered by 0.25 s, so stars 0, 1 and 2 start at 0.25, 0.5 and 0.75 s.
                // SetStarCountNudge is invoked by name on completion, so renaming it breaks the
                // counter.
                iTween.ScaleTo(stars[i], iTween.Hash("scale", Vector3.one, "delay", 0.25f * i + 0.25f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", "SetStarCountNudge", "oncompletetarget", this.gameObject, "oncompleteparams", next + i + 1));
            }
        }
    }

    public void SetMoves(int stepCount, int stepPar)
    {
        this.textMoves.text = stepCount.ToString();
        this.textPar.text = stepPar.ToString();
    }

    void Start()
    {
        // The effect starts fully faded and switched off.
        this.sepia = (SepiaToneEffect)FindObjectOfType(typeof(SepiaToneEffect));
        if (this.sepia != null)
        {
            this.sepia.effect = 0f;
            this.sepia.enabled = false;
        }

        // Gives the three buttons the camera on this object.
        this.menu.gameCamera = this.camera;
        this.retry.gameCamera = this.camera;
        this.next.gameCamera = this.camera;
    }

    void Update()
    {
        if (this.sepia != null)
        {
            // Fades in at 3 per second, reaching full in about a third of a second, and out at 5
            // per second, 0.2 s. The effect is disabled once it reaches 0.
            this.sepia.effect = Mathf.Clamp01(this.sepia.effect + Time.deltaTime * ((Arena.Instance.IsDebrief && this.useSepia) ? 3.0f : -5.0f));
            this.sepia.enabled = this.sepia.effect > 0;
        }
    }
}
