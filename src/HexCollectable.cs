using UnityEngine;

/// <summary>
/// Collectable flower tile; collecting hides it and reports the flower to the GUI.
/// </summary>
[AddComponentMenu("A Day in the Woods/Hex Collectable")]
public class HexCollectable : HexTile
{
    public GameObject collectable;

    public string collectSound;
    public int collectableVariant = 0;
    
    public void Collect() {
        Arena.Instance.Collect ( tileType );
        // The sound is queued as a tile action, not played right away.
        AddAction( TileAction );       
        state = "collected";
    }

    public void TileAction() {       
        if ( collectSound != "" && state == "collected" ) {
            SoundRegistry.PlayOneShotAtPoint( collectSound, transform.position, 1.0f );
        }
    }

    public override void SetState(string argState) {
        if (argState == "collected") {
            // Clearing Fixed and Collectable is what makes the next TileJumped hide the flower and
            // count it.
            _flags &= ~(Fixed | Collectable);
        } else if ( argState == "" ) {
            if ( collectable != null ) collectable.SetActiveRecursively( true );
            _flags |= Fixed | Collectable;
        }
    }

    public override void TileJumped () 
    {
        // A tile without a collectable object has nothing to hide or count.
        bool wasActive = collectable != null && collectable.active;
        if ( collectable != null )
            collectable.SetActiveRecursively( (_flags & (Fixed | Collectable)) != 0 );
        
        // The flower counts only when its active state actually changes.
        if ( collectable != null && collectable.active != wasActive ) {
            GameSession.instance.gameGui.CollectFlower( transform.position, collectableVariant );
        }            
    }
}
