using UnityEngine;

public class SneikSkinManager : MonoBehaviour {
    /// <summary>
    /// Skin id used whenever the core has no current skin or purchase list stored.
    /// </summary>
    const string DEFAULT_SKIN = "default";
    public Skin[] skins;

	// struct with game objects sprites like rocks, apple, garden, decorative palms
    [HideInInspector]
	[System.Serializable]
	public struct Obstacle {
		public Sprite[] main;
		public Sprite[] middle;
		public Sprite extra;
		public Sprite garden;
	}
	
	[System.Serializable]
	public struct Skin {
	    public string ide;
	    public Sprite thumb;
	    public Sprite sprite;
        public Texture texture; // snakeBody
	    public int price;
	    
	    public Sprite background;
        public Sprite[] bgRocks;
	    
	    public Sprite apple;
	    public Obstacle obstacles;

	    public Color[] colors;
	}

    // singleton
    public static SneikSkinManager instance = null;
 
    void Awake() {
		// The last SneikSkinManager to wake replaces the instance; nothing stops duplicates.
		instance = this;
	}
 
	public static SneikSkinManager SharedInstance() {
		return instance;
	}

    public Skin GetCurrentSkin() {
    	return GetSkinByIde(GlobalHelper.getCore().getCurrentSkin(DEFAULT_SKIN));
	}
	
	public void SetCurrentSkinByIde(string ide) {
		// Unowned skins are ignored without any feedback.
		if (CheckIsSkinPurchasedByIde(ide)) {
	    	GlobalHelper.getCore().setCurrentSkin(ide);
		}
	}
	
    public bool PurchaseSkin(Skin skin) {
    	return GlobalHelper.getCore().purchaseSkin(skin.ide, skin.price);
	}
	
	
	// other
	
	public Skin GetSkinByIde(string ide) {
		foreach (Skin _skin in skins) {
			if (_skin.ide == ide) {
				return _skin;
			}
		}
		// An unknown id returns a default Skin with null ide, sprite and texture; InitSkin then
		// sets null sprites.
		return new Skin();
    }
    
    public bool CheckIsSkinPurchasedByIde(string ide) {
    	return GlobalHelper.getCore().getPurchasedSkins(DEFAULT_SKIN).ContainsKey(ide);
    }
}
