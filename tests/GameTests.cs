/*
 * Plays the game end to end on a fresh TestDevice. Start builds a Session for a given screen size
 * and TV flag, and Run drives it with text commands such as click, tap, back, key and wait; the
 * status each command returns lists the open screens, game state, score and apples. The helpers
 * reach into the running game through GlobalHelper, the Player-tagged snake and UIController's
 * screens, and Steer plays a run by tapping towards each trap's hole. Reopen restarts the device
 * and builds a new session, so the tests can check what the game keeps between runs, while
 * TestDevice's log and errors confirm what the game called.
 */
using System.Linq;
using com.gallenia.anative;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Core = CobraCore.CobraCore;

/// <summary>
/// What the game does, played through the start's scene and session on the engine and device
/// stand-ins.
/// </summary>
public class GameTests
{
    Session session;

    public GameTests()
    {
        TestDevice.New();
    }

    Session Start(int width = 1080, int height = 1920, bool tv = false)
    {
        // Clearing the core's static instance makes the new session's scene build a fresh core on
        // the current device instead of reusing one from an earlier session.
        TestDevice.ClearStatic(typeof(Core), "instance");
        session = new Session(width, height, tv, Application.persistentDataPath);
        return session;
    }

    /// <summary>The app is closed and opened again on the same device.</summary>
    Session Reopen()
    {
        // What the game saved survives this: after a Reopen, EatenApplesAreCountedAndKept still
        // finds its one apple and SoundSettingIsToggledAndKept its muted sound.
        TestDevice.Restart();
        return Start();
    }

    string Run(params string[] commands)
    {
        string status = null;
        foreach (var c in commands)
            status = session.Run(c);
        return status;
    }

    static GlobalHelper Global { get { return GlobalHelper.SharedInstance(); } }
    static Core Core { get { return GlobalHelper.getCore(); } }
    static Transform Snake { get { return GameObject.FindWithTag("Player").transform; } }

    static T Screen<T>(GameScreens id) where T : Component
    {
        return UIController.SharedInstance().FindScreenById(id).GetComponent<T>();
    }

    /// <summary>From Home through the tutorial to a started run.</summary>
    void Play()
    {
        // The first tap gets past the tutorial screen that Play opens, and the second starts the
        // run.
        Run("click Play", "wait 0.5", "tap", "wait 0.5", "tap");
        Assert.Equal(GlobalHelper.GameStates.Active, Global.gameState);
    }

    /// <summary>The next trap's hole: the middle of the gap right of the left rock.</summary>
    static float? NextHole()
    {
        // Keeps only traps whose score line is still above the snake and whose left rock group has
        // sprites, nearest first, so index 0 is the next trap ahead.
        var traps = Object.FindObjectsOfType(typeof(TrapController)).Cast<TrapController>()
            .Where(t => t.collider.position.y > Snake.position.y && t.rocksController.left.GetComponentsInChildren<SpriteRenderer>().Length > 0)
            .OrderBy(t => t.collider.position.y).ToList();
        if (traps.Count == 0)
            return null;
        var rocks = traps[0].rocksController;
        float left = rocks.left.GetComponentsInChildren<SpriteRenderer>().Max(r => r.bounds.max.x);
        var others = rocks.middle.GetComponentsInChildren<SpriteRenderer>().Concat(rocks.right.GetComponentsInChildren<SpriteRenderer>());
        // The hole is the midpoint of the gap: if the left rocks end at x = -2 and the middle and
        // right rocks start at x = 1, it is -0.5.
        return (left + others.Min(r => r.bounds.min.x)) / 2;
    }

    /// <summary>Steers by taps towards the next hole until the score reaches the goal, the run
    /// ends or until says so; the snake starts its run heading left.</summary>
    void Steer(int goal, System.Func<bool> until = null)
    {
        // Starts at -1 to match the leftward heading, so the first tap is sent only once steering
        // right is wanted.
        int direction = -1;
        float previous = Snake.position.x;
        // The loop ends after at most 3000 frames, when the run is no longer Active, when the
        // score label reaches goal, or when until returns true. The label must hold a number, so
        // Steer is only for use after Play.
        for (int frame = 0; frame < 3000 && Global.gameState == GlobalHelper.GameStates.Active && int.Parse(Global.gamePlay.scoreLabel.text) < goal && (until == null || !until()); frame++)
        {
            float x = Snake.position.x;
            float v = (x - previous) * 60;
            previous = x;
            float target = NextHole() ?? 0;
            // stopping is the distance covered while slowing from speed v at a steady 24 per
            // second per second: at v = 12 it is 144 / 48 = 3.
            float stopping = v * v / (2 * 24f);
            // When the snake is already moving towards the target and the stopping distance
            // reaches it, the wanted direction is against the motion, so the turn starts early;
            // otherwise it points at the target (0 when no trap is ahead). At x = 0, target 3 and
            // v = 12, stopping 3 >= 3 gives -1; at v = 6, stopping 0.75 < 3 gives 1.
            int wanted = (target - x) * v > 0 && stopping >= Mathf.Abs(target - x) ? (v > 0 ? -1 : 1) : (target > x ? 1 : -1);
            // A tap reverses the snake, so a tap is sent only when the wanted direction changes;
            // otherwise a single frame is run.
            if (wanted != direction)
            {
                direction = wanted;
                session.Tap();
            }
            else
            {
                Engine.Frame();
            }
        }
    }

    [Fact]
    public void StartsAtHomeWithTheCoreInitialised()
    {
        Start();
        Assert.Equal("[Home] state=Home score= apples=0", session.Status());
        Assert.False(Global.isTV);
        Assert.True(Core.isLoggedInGameServices());
        Assert.Empty(TestDevice.Errors);
    }

    [Fact]
    public void PassingATrapScoresAndTheScreenEdgeEndsTheRun()
    {
        Start();
        Play();
        Steer(2);
        Assert.Equal("2", Global.gamePlay.scoreLabel.text);
        // A trap's rocks stand on its score line, so the hole passed is the one scored.
        var rocks = Object.FindObjectsOfType(typeof(TrapController)).Cast<TrapController>().SelectMany(t =>
            t.rocksController.GetComponentsInChildren<SpriteRenderer>().Select(r => r.transform.position.y - t.collider.position.y)).ToList();
        Assert.NotEmpty(rocks);
        Assert.All(rocks, dy => Assert.InRange(dy, -1f, 1f));
        // With no further taps, the snake keeps its heading until the screen edge stops it within
        // five seconds.
        Run("wait 5");
        Assert.Equal(GlobalHelper.GameStates.Stopped, Global.gameState);
        Assert.True(TestDevice.Logged("[sound] HitWall"));
        // The music fades out where it is, not from the start of the track.
        Assert.Equal("[sound] HitWall", TestDevice.Log.Last(l => l.StartsWith("[sound]")));
        Assert.Empty(TestDevice.Errors);
    }

    [Fact]
    public void GameOverShowsTheBestScoreAndANewRecord()
    {
        Start();
        Play();
        Steer(1);
        Run("wait 6");
        var gameOver = Screen<GameOverHelper>(GameScreens.GameOver);
        Assert.Equal("[GameOver] state=Stopped score=1 apples=0", session.Status());
        Assert.True(gameOver.newRecord.activeSelf);
        Assert.True(gameOver.modal.activeSelf);
        Assert.Equal("1", gameOver.bestLabel.text);

        // The restarted run gets no steering and scores 0, so the best stays 1 and the new-record
        // mark is hidden.
        Run("click Restart", "wait 0.5", "tap", "wait 6");
        Assert.Equal("0", gameOver.scoreLabel.text);
        Assert.Equal("1", gameOver.bestLabel.text);
        Assert.False(gameOver.newRecord.activeSelf);

        // A level set to place no traps restarts too.
        var level = Global.gamePlay.level;
        level.placeTraps = false;
        // gamePlay is pointed at a copy made with placeTraps already false before the original
        // level is destroyed, so the restart runs on the level without traps.
        Global.gamePlay.level = Object.Instantiate(level, level.transform.position, level.transform.rotation);
        Object.Destroy(level.gameObject);
        Assert.Equal("[TapToStart] state=Idle score=0 apples=0", Run("wait 0.1", "click Restart", "wait 0.5"));
        Assert.Empty(TestDevice.Errors);
    }

    [Fact]
    public void HittingARockEndsTheRun()
    {
        Start();
        Play();
        Run("wait 0.2");
        var rock = GameObject.FindWithTag("Rock").transform;
        Snake.position = rock.position;
        Run("wait 0.1");
        Assert.Equal(GlobalHelper.GameStates.Stopped, Global.gameState);
        Assert.True(Snake.GetComponent<SneikController>().SmashEffect.gameObject.activeSelf);
    }

    [Fact]
    public void ContinueCostsApplesThatDoubleAndTooFewOpenTheStore()
    {
        Start();
        Core.incrApples(25);
        Play();
        Run("wait 6");
        // The first continue is priced 10; clicking it takes the 25 apples down to 15, and the run
        // waits for a tap to go on.
        Assert.Equal("10", Screen<GameOverHelper>(GameScreens.GameOver).modal.transform.GetComponentInChildren<SaveMeButton>().applesLabel.text);
        Assert.Equal("[TapToContinue] state=Idle score=0 apples=15", Run("click SaveMe", "wait 0.5"));
        Assert.Equal("[IngameUI] state=Active score=0 apples=15", Run("tap"));

        Run("wait 6");
        // The price doubles to 20, more than the 15 left, so SaveMe opens the Store over GameOver
        // and takes nothing.
        Assert.Equal("20", Screen<GameOverHelper>(GameScreens.GameOver).modal.transform.GetComponentInChildren<SaveMeButton>().applesLabel.text);
        Assert.Equal("[GameOver, Store] state=Stopped score=0 apples=15", Run("click SaveMe"));
    }

    [Fact]
    public void PauseAndResume()
    {
        Start();
        Play();
        Assert.Equal("[IngameUI, Pause] state=Stopped score=0 apples=0", Run("click Pause", "wait 0.5"));
        Assert.Equal("[IngameUI] state=Active score=0 apples=0", Run("click Resume", "wait 0.5"));

        // The app going to the background pauses the run and tells the core.
        Engine.SendApplicationPause(true);
        Assert.Equal("[IngameUI, Pause] state=Stopped score=0 apples=0", Run("wait 0.5"));
        Assert.False(Core.isLive());
        Engine.SendApplicationPause(false);
        Assert.True(Core.isLive());
    }

    [Fact]
    public void EatenApplesAreCountedAndKept()
    {
        Start();
        Play();
        System.Func<AppleController> apple = () => Object.FindObjectsOfType(typeof(AppleController)).Cast<AppleController>().FirstOrDefault();
        // Steers only until an apple exists anywhere; the snake is then moved onto it, so eating
        // the apple does not depend on steering.
        Steer(10, () => apple() != null);
        Snake.position = apple().transform.position;
        Run("wait 0.1");
        Assert.Equal(1, Core.getApples());

        Reopen();
        Assert.Equal("[Home] state=Home score= apples=1", session.Status());
    }

    [Fact]
    public void SkinIsBoughtWithApplesAndActivated()
    {
        Start();
        // The 150 apples buy the desert skin at 100 and leave 50, and the purchase also makes
        // desert the current skin.
        Core.incrApples(150);
        Run("click Skins", "wait 0.5", "click ButtonBuy", "wait 0.5");
        Assert.Equal(50, Core.getApples());
        Assert.Equal("desert", SneikSkinManager.SharedInstance().GetCurrentSkin().ide);
        var active = Object.FindObjectsOfType(typeof(SkinButton)).Cast<SkinButton>().Single(b => b.Active.gameObject.activeSelf);
        Assert.Equal("desert", active.skin.ide);

        // A second ButtonBuy with 50 apples left buys nothing and opens the apple Store on top of
        // the skin store.
        Assert.Equal("[Home, SkinStore, Store] state=Home score= apples=50", Run("click ButtonBuy"));

        // A skin with no id gets a card with no name and no button to buy it.
        var template = ((SkinStoreUI)Object.FindObjectOfType(typeof(SkinStoreUI))).skinButton;
        var card = Object.Instantiate(template, template.position, template.rotation).GetComponent<SkinButton>();
        card.skin = new SneikSkinManager.Skin { ide = "", price = 500 };
        card.gameObject.SetActive(true);
        Assert.Equal("", card.skinText.text);
        Assert.False(card.Buy.gameObject.activeSelf);
        Assert.Empty(TestDevice.Errors);
    }

    [Fact]
    public void AppleStoreShowsPricesAndAnUnpaidPurchaseFails()
    {
        Start();
        Run("click Store", "wait 0.5");
        var store = Screen<StoreUI>(GameScreens.Store);
        Assert.Equal("$0.99", store.productButtons[0].priceLabel.text);
        // Payments fail until ANative.setPaymentsSucceed(true), so the small apple pack shows
        // purchaseFail and adds nothing.
        Run("click product.apples_small", "wait 0.5");
        Assert.True(store.purchaseFail.gameObject.activeSelf);
        Assert.Equal(0, Core.getApples());
    }

    [Fact]
    public void RemoveAdsUnpaidShowsAnAlertAndPaidSwapsInAchievements()
    {
        Start();
        Run("click RemoveAds", "wait 0.5");
        Assert.Equal("$1.99", Screen<InAppHelper>(GameScreens.RemoveAds).priceLabel.text);
        Assert.Equal("[Home] state=Home score= apples=0", Run("click Buy", "wait 0.5"));
        Assert.True(TestDevice.Logged("alert \"Error\": Could not complete purchase."));

        ANative.setPaymentsSucceed(true);
        // After the paid purchase there is an Achievements button to click, and clicking it shows
        // the achievements.
        Run("click RemoveAds", "wait 0.5", "click Buy", "wait 0.5", "click Achievements", "wait 0.2");
        Assert.False(Core.willShowAds());
        Assert.True(TestDevice.Logged("achievements shown"));
    }

    [Fact]
    public void SoundSettingIsToggledAndKept()
    {
        Start();
        // One click turns sound off in the core and mutes the music; after Reopen the sound
        // effects start muted too, so the setting is read back from what was saved.
        Run("click Sound");
        Assert.False(Core.soundEnabled());
        Assert.True(Global.musicController.thisAudioSource.mute);
        Reopen();
        Assert.True(Global.soundController.thisAudioSource.mute);
        Assert.False(Core.soundEnabled());
    }

    [Fact]
    public void ScoresAskForASignInWhenSignedOut()
    {
        Start();
        // The same install on a device that has forgotten the sign-in: no second automatic one.
        ANative.reset();
        Reopen();
        Assert.False(Core.isLoggedInGameServices());
        // Clicking Scores while signed out signs in first and then shows the best-score
        // leaderboard.
        Run("click Scores", "wait 0.2");
        Assert.True(Core.isLoggedInGameServices());
        Assert.True(TestDevice.Logged("leaderboard shown: leaderboard.best_score"));
    }

    [Fact]
    public void ShareMoreGamesAndTheRateReminder()
    {
        Start();
        Run("click Share", "click More", "wait 0.5", "click OtherGame");
        Assert.True(TestDevice.Logged("[device] share"));
        Assert.True(TestDevice.Logged("store page m=2 i=com.example.othergame"));

        // Five finished games recorded in the core make the next opening show the rate reminder,
        // and the game's own store page is logged.
        for (int game = 0; game < 5; game++)
            Core.onGameEnd();
        Reopen();
        Assert.True(TestDevice.Logged("alert \"Enjoying the game?\""));
        Assert.True(TestDevice.Logged("store page m=2 i=com.example.game"));
    }

    [Fact]
    public void BackKeyPaths()
    {
        Start();
        Assert.Equal("[Home] state=Home score= apples=0", Run("click Skins", "wait 0.5", "back", "wait 0.5"));
        Assert.Equal("[TapToStart] state=Idle score= apples=0", Run("click Play", "wait 0.5", "back", "wait 0.5"));
        Assert.Equal("[IngameUI, Pause] state=Stopped score=0 apples=0", Run("tap", "back", "wait 0.5"));
        // The run ends with 0 apples, so SaveMe opens the Store. The back steps then close the
        // Store, go from GameOver to Home, and quit from Home.
        Run("click Resume", "wait 0.2", "wait 6", "click SaveMe", "wait 0.5");
        Assert.Equal("[GameOver] state=Stopped score=0 apples=0", Run("back", "wait 0.5"));
        Assert.Equal("[Home] state=Home score=0 apples=0", Run("back", "wait 0.5"));
        Assert.False(Engine.QuitRequested);
        Run("back");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TVShowsTheRemoteInsteadOfTouchAndHidesSharing()
    {
        TestDevice.New(tv: true);
        Start(tv: true);
        Assert.True(Global.isTV);
        Assert.Null(session.FindButton("Share"));
        // The remote's OK presses the selected button, Play.
        Assert.Equal("[TapToStart, NewTutorial] state=Idle score= apples=0", Run("key"));
        var tap = Screen<TapStartHelper>(GameScreens.NewTutorial);
        // On TV the tutorial shows its TV sprite, and the tap screen hides the first touch dot and
        // shows the remote instead.
        Assert.Same(Screen<TutorialHelper>(GameScreens.NewTutorial).tutorialTVSprite, Screen<TutorialHelper>(GameScreens.NewTutorial).spriteTarget.sprite);
        Assert.False(tap.dots[0].enabled);
        Assert.True(tap.remote.enabled);
    }

    [Fact]
    public void CameraFitsPortraitSquareAndLandscapeScreens()
    {
        // Each row holds width, height, then the expected orthographic size, collider width,
        // collider height and follow offsetY. Portrait 1080x1920 gives 20, 22.5 by 40 and 5; the
        // square and landscape screens give offsets of 9.375 and 10.47.
        foreach (var screen in new[] { new[] { 1080, 1920, 20, 22.5f, 40, 5 }, new[] { 1000, 1000, 20, 22.5f, 22.5f, 9.375f }, new[] { 1920, 1080, 20, 22.5f, 40, 10.47f } })
        {
            TestDevice.New();
            Start((int)screen[0], (int)screen[1]);
            var cam = Camera.main;
            Assert.Equal(screen[2], cam.orthographicSize, 2);
            Assert.Equal(screen[3], cam.GetComponent<BoxCollider2D>().size.x, 2);
            Assert.Equal(screen[4], cam.GetComponent<BoxCollider2D>().size.y, 2);
            Assert.Equal(screen[5], cam.GetComponent<SneikCameraFollow>().offsetY, 2);
            // isSquareScreen is expected to be true for any width other than 1080, landscape
            // 1920x1080 included.
            Assert.Equal(screen[0] != 1080, Global.isSquareScreen);
        }
    }
}
