/*
 * Builds the whole scene in code and hands it to the engine: Load first makes UIScreen run ahead
 * of other scripts, then passes Build to Engine.LoadScene. Build makes the camera, event system,
 * audio, skin catalog and gameplay objects, and passes the background, trap and snake hierarchies
 * to Engine.Prefab. It ends with BuildUI, which adds the UI controller and one child object per
 * screen. Small factories (Obj, Panel, Art, Button, Label, Picture) do the creating, and objects
 * are linked by assigning each other's fields rather than by lookup. SkinIds is the one piece of
 * shared state, read by both Trap and Snake.
 */
using System;
using System.Linq;
using PigeonCoopToolkit.Effects.Trails;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Core = CobraCore.CobraCore;

/// <summary>
/// The game's scene, loaded as the engine loads one: only the objects, components and fields the
/// scripts look up or bind, with blank placeholder art and the screens' animator controller as
/// plain data. Buttons are wired to the handlers the code gives them.
/// </summary>
public static class Scene
{
    /// <summary>
    /// One id per skin, in the order of the skins Build creates. Trap gives the palm one collider
    /// child per id, and Snake gives the snake one extras child per id after the first, so a new
    /// skin needs an entry here as well as in Build.
    /// </summary>
    static readonly string[] SkinIds = { "default", "desert", "jungle" };

    public static void Load()
    {
        // The screens get their animators in Start, which the UI controller's Start needs.
        Engine.SetExecutionOrder(typeof(UIScreen), -1);
        Engine.LoadScene(Build);
    }

    /// <summary>
    /// Creates the object with every listed component already added; with a null parent it stays at
    /// the scene root.
    /// </summary>
    static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // Passing false to SetParent keeps the new child's local position at zero, so it sits at
        // its parent's origin rather than at the world origin.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    static RectTransform Panel(string name, Transform parent)
    {
        // The cast holds because adding a RectTransform replaces the object's plain Transform, so
        // transform returns the RectTransform.
        return (RectTransform)Obj(name, parent, typeof(RectTransform)).transform;
    }

    static Sprite Art(string name, float width, float height)
    {
        // Sizes are in world units at 100 pixels per unit: Art("x", 2, 3) makes a 200 by 300
        // texture and a sprite 2 by 3 units across, with its pivot at the centre.
        var texture = new Texture2D((int)(width * 100), (int)(height * 100)) { name = name };
        return Sprite.Create(texture, new Rect(0, 0, width * 100, height * 100), new Vector2(0.5f, 0.5f), 100);
    }

    static Button Button(string name, Transform parent, UnityAction onClick)
    {
        // AddPersistentListener stores the handler as a serialized listener, the way a button
        // wired in the inspector is stored. A null onClick leaves the button unwired for callers
        // that must first add the component whose method handles the click, as with Sound, SaveMe
        // and the store products.
        var button = Obj(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        if (onClick != null)
            UnityEventTools.AddPersistentListener(button.onClick, onClick);
        return button;
    }

    static Text Label(string name, Transform parent)
    {
        return Obj(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
    }

    static Image Picture(string name, Transform parent)
    {
        return Obj(name, parent, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
    }

    static void Build()
    {
        // The camera starts 5 units up, the same 5 the follow script gets as offsetY, and 10 units
        // back from the 2D plane. orthographicSize is half the view's height, so the camera shows
        // 40 units from top to bottom.
        var cam = Obj("Main Camera", null, typeof(Camera), typeof(BoxCollider2D), typeof(SneikCameraFollow));
        // The MainCamera tag is what Camera.main searches for.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 5, -10);
        cam.GetComponent<Camera>().orthographicSize = 20;
        // The camera's collider is a trigger, so it reports overlaps without pushing anything.
        cam.GetComponent<BoxCollider2D>().isTrigger = true;
        cam.GetComponent<SneikCameraFollow>().offsetY = 5;

        // Session's key command depends on this event system, reading EventSystem.current for the
        // selected button.
        Obj("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule));

        var global = Obj("GlobalHelper", null, typeof(GlobalHelper)).GetComponent<GlobalHelper>();
        global.musicController = Obj("Music", global.transform, typeof(AudioSource), typeof(MusicController)).GetComponent<MusicController>();
        global.musicController.thisAudioSource = global.musicController.GetComponent<AudioSource>();
        // Each AudioClip.Create call here makes a clip of one sample on one channel at 44100 Hz,
        // not streamed. The music source gets its clip directly, while the sound controller gets
        // an array.
        global.musicController.thisAudioSource.clip = AudioClip.Create("Music", 1, 1, 44100, false);
        global.soundController = Obj("Sound", global.transform, typeof(AudioSource), typeof(SoundController)).GetComponent<SoundController>();
        global.soundController.thisAudioSource = global.soundController.GetComponent<AudioSource>();
        // The four clips are created in this order and named after their sounds.
        global.soundController.audioClips = new[] { "TapButton", "HitWall", "HitPalm", "AddScore" }
            .Select(n => AudioClip.Create(n, 1, 1, 44100, false)).ToArray();

        var skins = Obj("Skins", null, typeof(SneikSkinManager)).GetComponent<SneikSkinManager>();
        // Prices are 0, 100 and 250, and the ides are the SkinIds in the same order.
        skins.skins = new[] { Skin("default", 0, new Color(0.2f, 0.6f, 0.9f)), Skin("desert", 100, new Color(0.9f, 0.7f, 0.3f)), Skin("jungle", 250, new Color(0.2f, 0.7f, 0.3f)) };

        var gamePlay = Obj("GamePlay", null, typeof(GamePlayController)).GetComponent<GamePlayController>();
        var level = Obj("Level", null, typeof(LevelController)).GetComponent<LevelController>();
        // Both backgrounds are 51.2 units tall and differ only in width: 22.5 units gives a 2250
        // by 5120 texture, and 40 gives 4000 by 5120.
        level.background = Engine.Prefab(Background("Background", 22.5f)).transform;
        level.backgroundSquare = Engine.Prefab(Background("BackgroundSquare", 40)).transform;
        level.trap = Engine.Prefab(Trap()).transform;
        // The second hole kind has offset 10 where the first has 0, and its size range of 2 to 4
        // is one lower at each end than the first's 3 to 5.
        level.holeData = new[] {
            new LevelController.HoleData { offset = 0, minSize = 3, maxSize = 5 },
            new LevelController.HoleData { offset = 10, minSize = 2, maxSize = 4 }
        };
        level.firstHoleOffset = 30;
        level.defaultHoleDistance = 30;
        level.doubleHolesDistance = 30;
        level.applesOffset = 2;
        level.palmsOffset = 3;
        level.palmsOffsets = new[] { 6, 16 };
        level.palmsIntervals = new[] { 14, 14 };
        level.palmsNums = new[] { 3, 3 };
        gamePlay.level = level;
        gamePlay.snakePrefab = Engine.Prefab(Snake()).transform;
        // Session.Status reads global.gamePlay.scoreLabel, which BuildUI assigns, so the status
        // line works only after Build has run to its end.
        global.gamePlay = gamePlay;

        BuildUI(gamePlay);
    }

    static SneikSkinManager.Skin Skin(string ide, int price, Color color)
    {
        // Every asset is named from the ide, such as desert-rock-1 or jungle-apple, and has a
        // fixed size. These are a 2 by 2 thumb, a 1.2 by 1.5 head, a 64 by 64 body texture, and a
        // 22.5 by 51.2 background like the Background template. There are also two main rocks 20
        // and 24 units wide, and palm art 2 by 3, the size of the palm colliders Trap makes.
        // bgRocks is empty and colors holds only the given colour.
        return new SneikSkinManager.Skin {
            ide = ide,
            price = price,
            thumb = Art(ide + "-thumb", 2, 2),
            sprite = Art(ide + "-head", 1.2f, 1.5f),
            texture = new Texture2D(64, 64) { name = ide + "-body" },
            background = Art(ide + "-background", 22.5f, 51.2f),
            bgRocks = new Sprite[0],
            apple = Art(ide + "-apple", 1.5f, 1.5f),
            obstacles = new SneikSkinManager.Obstacle {
                main = new[] { Art(ide + "-rock-1", 20, 3), Art(ide + "-rock-2", 24, 3) },
                middle = new[] { Art(ide + "-rock-middle", 5, 3) },
                extra = Art(ide + "-palm", 2, 3),
                garden = Art(ide + "-garden", 6, 4)
            },
            colors = new[] { color }
        };
    }

    static GameObject Background(string name, float width)
    {
        var bg = Obj(name, null, typeof(SpriteRenderer), typeof(ColorTintController));
        bg.GetComponent<SpriteRenderer>().sprite = Art(name, width, 51.2f);
        return bg;
    }

    static AppleController Apple(Transform parent)
    {
        // Apples start inactive with a trigger circle of radius 0.8; the trap's own apple and the
        // garden's apple both come from here.
        var apple = Obj("Apple", parent, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(AppleController));
        apple.GetComponent<CircleCollider2D>().isTrigger = true;
        apple.GetComponent<CircleCollider2D>().radius = 0.8f;
        apple.SetActive(false);
        return apple.GetComponent<AppleController>();
    }

    static GameObject Trap()
    {
        var trap = Obj("Trap", null, typeof(TrapController));
        // The trap's root sits 100 units below the world origin.
        trap.transform.position = new Vector3(0, -100, 0);
        var tc = trap.GetComponent<TrapController>();

        // Rocks are built in the trap's first place and keep their world position: the template stands there too.
        var obstacle = Obj("Obstacle", null, typeof(SpriteRenderer));
        obstacle.transform.position = trap.transform.position;
        obstacle.tag = "Rock";
        tc.rocksController = Obj("Rocks", trap.transform, typeof(RocksController)).GetComponent<RocksController>();
        // The obstacle is a root object tagged Rock, not a child of the trap, and becomes the
        // rocks controller's template; Left, Middle and Right are empty children of the rocks
        // object.
        tc.rocksController.emptyObstacle = Engine.Prefab(obstacle).transform;
        tc.rocksController.left = Obj("Left", tc.rocksController.transform).transform;
        tc.rocksController.middle = Obj("Middle", tc.rocksController.transform).transform;
        tc.rocksController.right = Obj("Right", tc.rocksController.transform).transform;
        tc.rocksController.range = new Vector2(8, 0);

        // A garden piece: palms to dodge, an apple beside them, and a line that awards achievements.
        var palms = Obj("Palms", trap.transform, typeof(BoxCollider2D), typeof(PalmsController));
        // The palms trigger is 40 by 1, as wide as the score line made below.
        palms.GetComponent<BoxCollider2D>().isTrigger = true;
        palms.GetComponent<BoxCollider2D>().size = new Vector2(40, 1);
        var garden = Obj("Garden", palms.transform, typeof(SpriteRenderer), typeof(PolygonCollider2D), typeof(PalmController));
        garden.tag = "Palm";
        garden.GetComponent<PolygonCollider2D>().isTrigger = true;
        // The garden piece is tagged Palm like the lone palm's shapes; isGarden is what sets it
        // apart from them.
        garden.GetComponent<PalmController>().isGarden = true;
        tc.palms = palms.GetComponent<PalmsController>();
        tc.palms.apple = Apple(palms.transform).transform;
        // The garden's apple sits 5 units below the palms' origin, in the palms' local space.
        tc.palms.apple.localPosition = new Vector3(0, -5, 0);
        // The whole garden piece starts inactive, its apple included.
        palms.SetActive(false);

        tc.apple = Apple(trap.transform);
        var palm = Obj("Palm", trap.transform, typeof(SpriteRenderer), typeof(PalmController));
        tc.palm = palm.GetComponent<PalmController>();
        // The lone palm's obj and tc.apple are the same apple, so both refer to one object.
        tc.palm.obj = tc.apple.transform;
        // One trigger box per skin id, named for the id, tagged Palm, and 2 by 3 like the palm art
        // in Skin. With three ids, the palm gets three shapes in SkinIds order.
        tc.palm.colliders = SkinIds.Select(id => {
            var shape = Obj(id, palm.transform, typeof(BoxCollider2D));
            shape.tag = "Palm";
            shape.GetComponent<BoxCollider2D>().isTrigger = true;
            shape.GetComponent<BoxCollider2D>().size = new Vector2(2, 3);
            return shape.transform;
        }).ToArray();
        palm.SetActive(false);

        // The score line is a 40 by 1 trigger carrying ScoreCount, stored as the trap's collider.
        var scoreLine = Obj("Collider", trap.transform, typeof(BoxCollider2D), typeof(ScoreCount));
        scoreLine.GetComponent<BoxCollider2D>().isTrigger = true;
        scoreLine.GetComponent<BoxCollider2D>().size = new Vector2(40, 1);
        tc.collider = scoreLine.transform;
        return trap;
    }

    static GameObject Snake()
    {
        var snake = Obj("Snake", null, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(SneikController));
        // The snake is tagged Player and has a circle collider of radius 0.6 that is not a
        // trigger, unlike the apple and palm colliders.
        snake.tag = "Player";
        snake.GetComponent<CircleCollider2D>().radius = 0.6f;
        var controller = snake.GetComponent<SneikController>();
        controller.speed = new Vector2(0.4f, 16);
        controller.snakeBody = Obj("Body", snake.transform, typeof(Trail)).GetComponent<Trail>();
        controller.snakeExtras = Obj("Extras", snake.transform).transform;
        // Skip(1) leaves out default, so only desert and jungle get an extras child, and both
        // start inactive.
        foreach (var id in SkinIds.Skip(1))
            Obj(id, controller.snakeExtras).SetActive(false);
        // The smash particles start inactive.
        var smash = Obj("Smash", snake.transform, typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(ParticleSortingLayers));
        smash.SetActive(false);
        controller.SmashEffect = smash.transform;
        // The tongue's animator gets a controller built as data, holding only the states Still and
        // Snake Tongue Wiggle.
        Obj("Tongue", snake.transform, typeof(Animator)).GetComponent<Animator>().runtimeAnimatorController =
            new RuntimeAnimatorController().AddState("Still").AddState("Snake Tongue Wiggle");
        return snake;
    }

    static GameObject SkinButtonPrefab()
    {
        var root = Obj("Button Skin", null, typeof(RectTransform), typeof(Image), typeof(SkinButton));
        var skinButton = root.GetComponent<SkinButton>();
        skinButton.skinText = Label("Name", root.transform);
        skinButton.skinPrice = Label("Price", root.transform);
        // Buy calls PurchaseSkin and Purchsed calls ActivateSkin on this template's own
        // SkinButton, while Active has no handler. All three state buttons and the root start
        // inactive.
        skinButton.Buy = Button("ButtonBuy", root.transform, skinButton.PurchaseSkin).transform;
        skinButton.Active = Button("ButtonActive", root.transform, null).transform;
        skinButton.Purchsed = Button("ButtonPurchased", root.transform, skinButton.ActivateSkin).transform;
        foreach (var state in new[] { skinButton.Buy, skinButton.Active, skinButton.Purchsed })
            state.gameObject.SetActive(false);
        root.SetActive(false);
        return root;
    }

    static void TapPrompt(UIScreen screen, UnityAction onTap)
    {
        var helper = screen.gameObject.AddComponent<TapStartHelper>();
        helper.tapAnimator = Obj("TapAnimation", screen.transform, typeof(RectTransform), typeof(Animator)).GetComponent<Animator>();
        helper.dots = new[] { Picture("Dot1", screen.transform), Picture("Dot2", screen.transform) };
        helper.remote = Picture("Remote", screen.transform);
        // The remote picture starts with its image disabled.
        helper.remote.enabled = false;
        // The tap button must be named TapArea: Session.Tap clicks the button of that name on the
        // top screen. It is also the screen's first selected object.
        screen.firstSelected = Button("TapArea", screen.transform, onTap).transform;
    }

    static void ApplesCounter(Transform parent)
    {
        // Each counter is one object with its own Text; Home, the game-over modal and the skin
        // store each get one.
        Obj("Apples", parent, typeof(RectTransform), typeof(Text), typeof(UIApplesCounter));
    }

    static void BuildUI(GamePlayController gamePlay)
    {
        var ui = Obj("UI", null, typeof(RectTransform), typeof(UIController)).GetComponent<UIController>();
        ui.buttonHighlightedColor = new Color(1, 0.8f, 0.2f);
        // One controller serves every screen: Hidden and Visible states chosen by a bool named
        // visible, with a transitionDuration of 0.25.
        var visibility = new RuntimeAnimatorController { transitionDuration = 0.25f }
            .AddState("Hidden", "visible", false).AddState("Visible", "visible", true);
        // Each screen is a child of the UI object, named after its GameScreens value.
        // Session.FindButton reverses the child order to put the top screen first, so a screen
        // created later here counts as above one created earlier.
        Func<GameScreens, GameScreens[], UIScreen> screen = (id, overdub) => {
            var s = Obj(id.ToString(), ui.transform, typeof(RectTransform), typeof(CanvasGroup), typeof(Animator), typeof(UIScreen));
            s.GetComponent<Animator>().runtimeAnimatorController = visibility;
            var uiScreen = s.GetComponent<UIScreen>();
            uiScreen.screenId = id;
            uiScreen.overdub = overdub.ToList();
            uiScreen.firstSelectedAlternatives = new Transform[0];
            return uiScreen;
        };
        var none = new GameScreens[0];

        var home = screen(GameScreens.Home, none);
        var homeHelper = home.gameObject.AddComponent<HomeHelper>();
        home.firstSelected = Button("Play", home.transform, ui.TappedPlay).transform;
        Button("Scores", home.transform, ui.TappedScores);
        var adsAchievements = Obj("AdsAchievements", home.transform, typeof(RectTransform), typeof(AdsAchievementsButtonController))
            .GetComponent<AdsAchievementsButtonController>();
        adsAchievements.removeAdsButton = Button("RemoveAds", adsAchievements.transform, ui.TappedRemoveAds).gameObject;
        adsAchievements.achievementsButton = Button("Achievements", adsAchievements.transform, ui.TappedAchievements).gameObject;
        homeHelper.adsAchievementsController = adsAchievements;
        Button("Skins", home.transform, ui.TappedSkinStore);
        Button("Store", home.transform, ui.TappedStore);
        homeHelper.shareButtonImage = Button("Share", home.transform, ui.TappedShare).GetComponent<Image>();
        homeHelper.shareIOSSprite = Art("share-ios", 1, 1);
        Button("More", home.transform, ui.TappedMore);
        // Sound is made unwired because its handler belongs to SoundButtonController, which can
        // only be added once the button exists; the listener is attached after that.
        var sound = Button("Sound", home.transform, null);
        var soundController = sound.gameObject.AddComponent<SoundButtonController>();
        soundController.iconOn = Obj("On", sound.transform, typeof(RectTransform));
        soundController.iconOff = Obj("Off", sound.transform, typeof(RectTransform));
        UnityEventTools.AddPersistentListener(sound.onClick, soundController.SoundOnOff);
        ApplesCounter(home.transform);

        TapPrompt(screen(GameScreens.TapToStart, none), ui.TappedStart);

        var tutorial = screen(GameScreens.NewTutorial, new[] { GameScreens.TapToStart });
        var tutorialHelper = tutorial.gameObject.AddComponent<TutorialHelper>();
        tutorialHelper.spriteTarget = Picture("Picture", tutorial.transform);
        tutorialHelper.spriteTarget.sprite = Art("tutorial", 10, 10);
        tutorialHelper.tutorialTVSprite = Art("tutorial-tv", 10, 10);
        // The tutorial gets the same tap prompt as TapToStart, but its tap goes to
        // TappedTutorialPlay.
        TapPrompt(tutorial, ui.TappedTutorialPlay);

        var ingame = screen(GameScreens.IngameUI, none);
        // This label holds the score that Session.Status prints.
        gamePlay.scoreLabel = Label("Score", ingame.transform);
        Button("Pause", ingame.transform, ui.TappedPause);

        var pause = screen(GameScreens.Pause, new[] { GameScreens.IngameUI });
        pause.firstSelected = Button("Resume", pause.transform, ui.TappedResume).transform;
        // Pause and GameOver both have a button named Home. Session.FindButton looks only at
        // visible screens, top first, so click Home takes the one on top and click Home 2 the
        // next.
        Button("Home", pause.transform, ui.TappedHome);

        var gameOver = screen(GameScreens.GameOver, none);
        var gameOverHelper = gameOver.gameObject.AddComponent<GameOverHelper>();
        gameOverHelper.scoreLabel = Label("Score", gameOver.transform);
        gameOverHelper.bestLabel = Label("Best", gameOver.transform);
        gameOverHelper.friendsBestLabel = Label("FriendsBest", gameOver.transform);
        gameOverHelper.newRecord = Obj("NewRecord", gameOver.transform, typeof(RectTransform));
        gameOver.firstSelected = Button("Restart", gameOver.transform, ui.TappedRestart).transform;
        Button("Home", gameOver.transform, ui.TappedHome);
        gameOverHelper.modal = Panel("Modal", gameOver.transform).gameObject;
        // SaveMe, like Sound, is wired after its component is added. It costs 10 apples and sits
        // in the modal, which starts inactive and has its own apples counter.
        var saveMe = Button("SaveMe", gameOverHelper.modal.transform, null).gameObject.AddComponent<SaveMeButton>();
        saveMe.applesPrice = 10;
        saveMe.applesLabel = Label("Price", saveMe.transform);
        UnityEventTools.AddPersistentListener(saveMe.GetComponent<Button>().onClick, saveMe.SaveMe);
        ApplesCounter(gameOverHelper.modal.transform);
        gameOverHelper.modal.SetActive(false);

        TapPrompt(screen(GameScreens.TapToContinue, none), ui.TappedContinueStart);

        var skinStore = screen(GameScreens.SkinStore, new[] { GameScreens.Home });
        // The skin store's SkinStoreUI sits on Content inside a ScrollRect object, and its button
        // template comes from SkinButtonPrefab through Engine.Prefab.
        var skinStoreUI = Obj("Content", Obj("Scroll", skinStore.transform, typeof(RectTransform), typeof(ScrollRect)).transform,
            typeof(RectTransform), typeof(SkinStoreUI)).GetComponent<SkinStoreUI>();
        skinStoreUI.skinButton = (RectTransform)Engine.Prefab(SkinButtonPrefab()).transform;
        skinStoreUI.orderByPrice = true;
        // The Close button is kept twice: as a Button on SkinStoreUI and as the screen's first
        // selected transform.
        skinStoreUI.firstSelected = Button("Close", skinStore.transform, skinStoreUI.TappedSkinStoreClose);
        skinStore.firstSelected = skinStoreUI.firstSelected.transform;
        ApplesCounter(skinStore.transform);

        var removeAds = screen(GameScreens.RemoveAds, new[] { GameScreens.Home });
        var inApp = removeAds.gameObject.AddComponent<InAppHelper>();
        inApp.loader = Panel("Loader", removeAds.transform);
        inApp.purchaseButtons = Panel("PurchaseButtons", removeAds.transform);
        inApp.priceLabel = Label("Price", inApp.purchaseButtons);
        // Buy and Restore sit in purchaseButtons beside the price label, and Buy is the first
        // selected; Close sits outside that panel, on the screen itself.
        removeAds.firstSelected = Button("Buy", inApp.purchaseButtons, inApp.TappedPurchaseRemoveAds).transform;
        Button("Restore", inApp.purchaseButtons, inApp.TappedPurchaseRestore);
        inApp.errorPurchaseDisabled = Panel("ErrorDisabled", removeAds.transform);
        inApp.errorPriceFail = Panel("ErrorPrice", removeAds.transform);
        Button("Close", removeAds.transform, inApp.TappedRemoveAdsClose);

        var more = screen(GameScreens.MoreGames, new[] { GameScreens.Home });
        more.firstSelected = Button("OtherGame", more.transform, ui.TappedOpenCosmoRun).transform;
        Button("Close", more.transform, ui.TappedMoreClose);

        // Store lists three screens in its overdub, the most of any screen here.
        var store = screen(GameScreens.Store, new[] { GameScreens.Home, GameScreens.GameOver, GameScreens.SkinStore });
        var storeUI = store.gameObject.AddComponent<StoreUI>();
        storeUI.loader = Panel("Loader", store.transform);
        storeUI.store = Panel("Products", store.transform);
        // One button per key of Core.PRODUCT_APPLES, named by the product id, each with a
        // StoreButtonController holding that id and its own price label. A product added to that
        // table gets a button here without other changes.
        storeUI.productButtons = Core.PRODUCT_APPLES.Keys.Select(id => {
            var button = Button(id, storeUI.store, null);
            var product = button.gameObject.AddComponent<StoreButtonController>();
            product.productId = id;
            product.priceLabel = Label("Price", button.transform);
            UnityEventTools.AddPersistentListener(button.onClick, product.BuyProduct);
            return product;
        }).ToArray();
        storeUI.errorPurchaseDisabled = Panel("ErrorDisabled", store.transform);
        storeUI.errorPriceFail = Panel("ErrorPrice", store.transform);
        storeUI.purchaseSuccess = Panel("PurchaseSuccess", store.transform);
        storeUI.purchaseFail = Panel("PurchaseFail", store.transform);
        store.firstSelected = Button("Close", store.transform, storeUI.TappedStoreClose).transform;
    }
}
