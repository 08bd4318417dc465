using UnityEngine;

// Store atlas, the data require por drawing sprites
public class AtlasData : ScriptableObject
{
    /// <summary>
    /// Regions are read against this atlas texture; Clear drops only the regions and keeps the
    /// texture reference.
    /// </summary>
    public Texture2D atlas;
    public Rect[] regions;

    public void Clear()
    {
        regions = null;
    }
}
