using UnityEngine;

public class TextShadow : MonoBehaviour {

    // Use this for initialization
    void Start() {
        // Makes every text shadow black regardless of its material's colour.
        renderer.material.color = Color.black;
    }
}
