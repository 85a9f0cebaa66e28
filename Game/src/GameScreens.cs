/// <summary>
/// The screens under UIController, each held by one UIScreen.
/// </summary>
public enum GameScreens {
    Home,
    NewTutorial,
    TapToStart,
    IngameUI,
    Pause,
    GameOver,
    TapToContinue,
    RemoveAds,
    Store,
    SkinStore,
    MoreGames
}
