using UnityEngine;

// Store atlas, the textures used to generate the atlas and other required information to draw sprites
public class AtlasDefinition : ScriptableObject
{
    /// <summary>
    /// Data holds the built result; textures and padding are the inputs it is generated from.
    /// </summary>
    public AtlasData data;
    public Texture2D[] textures;
    public int padding;
}
