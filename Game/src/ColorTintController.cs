using UnityEngine;

/// <summary>
/// Tints this object's sprite with one of the current skin's colors.
/// </summary>
public class ColorTintController : MonoBehaviour {
    public int colorIndex;

    void Start() {
        RefreshColors();
    }

    public void RefreshColors() {
        Color[] colors = SneikSkinManager.SharedInstance().GetCurrentSkin().colors;
        if (colors != null && colorIndex < colors.Length) {
            GetComponent<SpriteRenderer>().color = colors[colorIndex];
        }
    }
}
