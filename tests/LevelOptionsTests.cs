// Jobs 8 to 11: level progress, the options menu, music and sounds, the screen behaviours.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Test classes of the "game" collection run one after another, never alongside each other. xUnit
/// supplies the ContentServer in the constructor as a fixture shared by the tests, rather than
/// building one per test.
/// </summary>
[Collection("game")]
public class LevelOptionsTests
{
    readonly ContentServer server;

    public LevelOptionsTests(ContentServer server)
    {
        this.server = server;
    }

    /// <summary>
    /// Searches from the scene root for the first component of the type. Each property below
    /// repeats the search on every access, so it reaches the scene as it is at that moment.
    /// </summary>
    static T Find<T>() where T : Component => SceneBuilder.root.GetComponentInChildren<T>();
    static GameManager Gm => Find<GameManager>();
    static AudioManager Audio => Find<AudioManager>();
    static UserInterface Ui => Find<UserInterface>();
    /// <summary>
    /// Built afresh on each read from the GameManager's current set. An array kept in a local, like
    /// `set` in the first test, therefore still holds the places from before a rebuild, which is
    /// why that test reads Set again after the retry.
    /// </summary>
    static PointOfInterest[] Set => Gm.currentSet.Select(g => g.GetComponent<PointOfInterest>()).ToArray();
    /// <summary>
    /// Counts log lines that contain the text, not occurrences. Step and Rebuilt take it as a
    /// baseline before their input.
    /// </summary>
    static int Count(string text) => EngineHost.log.Count(l => l.Contains(text));
    /// <summary>
    /// The star counter as Play.Shows renders a control: its name, its kind and state in brackets,
    /// then its text. Tests append the count, "0 von 12" in German or "0 of 12" in English.
    /// </summary>
    const string Sixth = "the6thButton [button, not interactable]: ";
    static string Channels => AudioMixerSnapshot.active["Channels"].name;

    /// <summary>
    /// With no level, the key holds a flat array, as ID_DUMP does. With a level, it holds one array
    /// per level and the one for that level is read, as for LEVELSET_IDS. Each JSON number becomes
    /// an int.
    /// </summary>
    static int[] Ids(string key, int level = -1)
    {
        var a = level < 0 ? Play.SaveData()[key].AsArray : Play.SaveData()[key][level].AsArray;
        return Enumerable.Range(0, a.Count).Select(i => (int)a[i]).ToArray();
    }

    /// <summary>
    /// Saved reads the save data and Data the loaded local data. Both take the place id, the index
    /// of the field within the place's entry and the name in that field, as 7 for MARKER_FINISHED
    /// or 3 for LEVEL in the tests below.
    /// </summary>
    static SimpleJSON.JSONNode Saved(int id, int field, string name) => Play.SaveData()["POINTSOFINTEREST"][id][field][name];
    static int Data(int id, int field, string name) => DataHandler.jsonLocalData_node["POINTSOFINTEREST"][id][field][name];

    // A place's guess as the map saves it, for tests whose job is not the guess.
    static void Guessed(PointOfInterest p, int score)
    {
        // A zero-star guess also marks the place finished, matching 'f' in the theory below, while
        // a scored guess leaves its quiz and quest open ('o').
        p.active = p.panoFinished = p.markerSet = p.markerFinished = true;
        p.markerScore = score;
        p.totalFinished = score == 0;
        Gm.StartCoroutine(Find<DataHandler>().SavePoi(p.gameObject, p.id));
    }

    // The input line, then frames until the log has one more line with the text.
    static void Step(string line, string logText)
    {
        // The baseline is taken before the input so that lines already logged cannot end the wait.
        // Any number of new matching lines ends it, not just one.
        int n = Count(logText);
        Play.Input(line);
        Play.Until(() => Count(logText) > n);
    }

    // Input: the place's button, a 3 s panorama, a guess `off` metres east of it; `at` is called at each stage.
    static void PlayPlace(PointOfInterest p, float off, Action<string> at = null)
    {
        at = at ?? (stage => { });
        Step("click " + p.mybutton.name, "Display Message: 5");
        at("prompt");
        Play.Input("click DefaultMessageAsPrompt");
        at("panorama");
        Step("click shortPanoramaToggle", "Display Message: 4");
        Step("click DefaultMessageAsPrompt", "Marker gameObject active");
        Play.Frames(2);
        at("map");
        // Map units to screen coordinates: 0.356 per map unit plus the offset (6, 426), so a place
        // at map_x 1000 with off 0 gives x = 6 + 356 = 362. FormattableString.Invariant keeps the
        // decimal point a dot whatever the current culture, since the input line is parsed as
        // text.
        Play.Input(FormattableString.Invariant($"drag marker {6 + 0.356f * (p.map_x + off)} {426 + 0.356f * p.map_y}"));
        at("pressed");
        Step("click buttonMarkerOK", "Guessed distance");
        at("ok");
    }

    // Exact guess, the result panel's timeout, Weiter: the quiz-or-quest screen.
    static void PlayHit(PointOfInterest p, Action<string> at = null)
    {
        PlayPlace(p, 0, at);
        Play.Until(() => Play.Shows("buttonMapWeiterGO [button]"));
        Play.Input("click buttonMapWeiterGO");
    }

    static void PlayMiss(PointOfInterest p)
    {
        // Shifts the guess 1200 map units toward smaller x for places at 1500 or beyond and toward
        // larger x otherwise, e.g. map_x 2000 guesses at 800 and map_x 300 at 1500.
        PlayPlace(p, p.map_x < 1500 ? 1200 : -1200);
        Play.Until(() => Play.Shows("Leider zu weit"));
        Play.Input("click DefaultMessageAsPrompt");
        // Waits until the thumbnail panel is back and the miss message has gone, so the caller's
        // checks see the screen after the miss.
        Play.Until(() => GameManager.thumbPanel.activeInHierarchy && !Play.Shows("Leider zu weit"));
    }

    // Level 1's set (returned) played to 12 stars (not through input: the job here is what follows), next level.
    static int[] ToLevelTwo(string url)
    {
        // Four places at 3 stars make the 12 the level needs (totalStars, asserted in the theory).
        // Guessed changes no screen by itself, so RunSelectionScreen is called before nextLevel is
        // clicked.
        Play.ToSelection(url);
        var first = Ids("LEVELSET_IDS", 1);
        foreach (var p in Set.Take(4))
        {
            Guessed(p, 3);
        }
        Gm.RunSelectionScreen();
        Step("click nextLevel", "RUN Selection Screen");
        return first;
    }

    // Frames until the level panel is rebuilt; a download prompt on the way (the session's image queue) is accepted.
    static void Rebuilt(Action input)
    {
        // Takes a baseline of rebuild log lines before the input. The wait ends on either a
        // rebuild or a download prompt; after accepting a prompt it waits for the rebuild itself.
        // The five frames after that let the rebuilt panel settle before the assertions.
        int n = Count("PointThreshold");
        input();
        Play.Until(() => Play.Prompted() || Count("PointThreshold") > n);
        if (Play.Prompted())
        {
            Play.Input("click accept");
            Play.Until(() => Count("PointThreshold") > n);
        }
        Play.Frames(5);
    }

    [Fact]
    public void LevelIsPlayedToItsRetryAndToTheNextLevel()
    {
        Play.ToSelection(server.Url);
        var set = Set;
        // Two places at zero stars and a real miss on the third leave two unguessed places. By the
        // theory's counts these add at most 2 × 4 = 8, under the 12 needed, so the retry is
        // offered.
        Guessed(set[0], 0);
        Guessed(set[1], 0);
        PlayMiss(set[2]);
        Assert.True(Play.Shows(set[2].mybutton.name + " [button, not interactable]"));
        Assert.True(Play.Shows("secondaryMainText: Das Levelziel ist nicht mehr erreichbar."));
        Assert.True(Play.Shows("retryLevel [button]: Level neu starten"));

        Rebuilt(() => Play.Input("click retryLevel"));
        // After the retry no place is guessed: all five buttons are interactable with no score,
        // the missed place's MARKER_FINISHED is cleared in the save, and every place's particles
        // come from the local data again.
        Assert.True(Play.Shows(Sixth + "0 von 12"));
        Assert.Equal(5, Set.Count(p => p.mybutton.interactable && p.markerScore == 0));
        Assert.False(Saved(set[2].id, 7, "MARKER_FINISHED"));
        Assert.All(Set, p => Assert.Equal(Data(p.id, 5, "PARTICLES"), p.ptcls));

        set = Set;
        // Three places at 3 stars plus an exact hit on the fourth reach 12. The hit's button then
        // shows 3 of its 5 star icons, which are the first five children of its first child.
        Guessed(set[0], 3);
        Guessed(set[1], 3);
        Guessed(set[2], 3);
        PlayHit(set[3]);
        Play.Input("click quizQuestBack");
        Play.Frames(5);
        Assert.Equal(3, Enumerable.Range(0, 5).Count(i => set[3].mybutton.transform.GetChild(0).GetChild(i).gameObject.activeSelf));
        Assert.True(Play.Shows("nextLevel [button]: Nächstes Level"));
        Assert.True(Play.Shows("secondaryMainText: Level geschafft!"));
        Assert.Equal(1, Audio.nextLevel.oneShotCount);

        Step("click nextLevel", "RUN Selection Screen");
        Play.Frames(5);
        Assert.True(Play.Shows("levelText: LEVEL 2"));
        Assert.True(Play.Shows(Sixth + "0 von 12"));
        Assert.False(Play.Shows("nextLevel"));
        Assert.All(Set, p => Assert.Equal(2, p.level));
        // Level 1 keeps its 12 stars, level 2 starts at 0, and the current level is 2.
        Assert.Equal(new[] { 12, 0, 2 }, new[] { PlayerPrefs.GetInt("lvl1"), PlayerPrefs.GetInt("lvl2"), PlayerPrefs.GetInt("currentLevel") });
        Assert.Empty(Play.Errors());
    }

    // Five places: n not guessed (4 to win), o guessed, quiz and quest open (2), q quiz done (1), f finished (0).
    [Theory]
    [InlineData("nnnff", 0, false, true, "")]
    [InlineData("nnfff", 0, false, false, "Das Levelziel ist nicht mehr erreichbar.")]
    [InlineData("ooooo", 3, false, true, "Beantworte die Quizfragen für weitere Sterne!")]
    [InlineData("ooooo", 3, true, false, "Das Levelziel ist nicht mehr erreichbar.")]
    [InlineData("qqqqq", 7, false, true, "")]
    public void CanReachTotalCountsWhatTheSetCanStillScore(string states, int stars, bool minusQuests, bool reachable, string hint)
    {
        Play.ToSelection(server.Url);
        var set = Set;
        // Each letter sets the three flags of one place; 'o' is the only state with a marker set
        // but neither finished nor quiz-done.
        for (int i = 0; i < 5; i++)
        {
            set[i].markerSet = states[i] != 'n';
            set[i].totalFinished = states[i] == 'f';
            set[i].quizFinished = states[i] == 'q';
        }
        // Worked from the counts above against 12: nnnff gives 0 + 3 × 4 = 12, reachable; nnfff
        // gives 0 + 2 × 4 = 8, not reachable; ooooo gives 3 + 5 × 2 = 13, reachable; qqqqq gives 7
        // + 5 × 1 = 12, reachable. The minusQuests row has the same places and stars as the ooooo
        // row yet expects no.
        GameManager.currentStars = stars;
        Ui.minusQuests = minusQuests;
        Assert.Equal(reachable, Ui.CanReachTotal());
        Assert.Equal(12, GameManager.totalStars);
        // Read right after the call with no frames in between, so the text comes from
        // CanReachTotal. Reachable rows with open quizzes ('o') expect the quiz hint; the other
        // reachable rows expect an empty text.
        Assert.Equal(hint, Ui.secondaryMainText.text);
    }

    [Fact]
    public void NextLevelThenRetryDrawNewSetsAndDumpTheOldOnes()
    {
        var first = ToLevelTwo(server.Url);
        var second = Ids("LEVELSET_IDS", 2);
        // Level 2's set has five different places, all of level 2 in the local data, and the dump
        // holds 0 followed by level 1's set.
        Assert.Equal(5, second.Distinct().Count());
        Assert.All(second, id => Assert.Equal(2, Data(id, 3, "LEVEL")));
        Assert.Equal(new[] { 0 }.Concat(first), Ids("ID_DUMP"));

        // Key B draws level 2 again: the new set shares no place with the last one, which is
        // appended to the dump.
        Rebuilt(() => Play.Input("key B"));
        var third = Ids("LEVELSET_IDS", 2);
        Assert.Empty(third.Intersect(second));
        Assert.All(third, id => Assert.Equal(2, Data(id, 3, "LEVEL")));
        Assert.Equal(new[] { 0 }.Concat(first).Concat(second), Ids("ID_DUMP"));
        // The places on screen are those of the saved set, compared in sorted order so their order
        // does not matter.
        Assert.Equal(third.OrderBy(i => i), Set.Select(p => p.id).OrderBy(i => i));
        Assert.True(Play.Shows("levelText: LEVEL 2"));

        // All ten places of level 2 are in the dump: the new set comes back out of it, from level 2.
        Rebuilt(() => Play.Input("key B"));
        var fourth = Ids("LEVELSET_IDS", 2);
        Assert.Equal(5, fourth.Distinct().Count());
        Assert.All(fourth, id => Assert.Equal(2, Data(id, 3, "LEVEL")));
        Assert.Equal(fourth.OrderBy(i => i), Set.Select(p => p.id).OrderBy(i => i));
        Assert.Equal(new[] { 0 }.Concat(first), Ids("ID_DUMP"));
        Assert.Empty(Play.Errors());
    }

    // Past the last level there are no places: the level loads empty instead of drawing forever.
    [Fact]
    public void LevelWithoutPlacesLoadsAnEmptySet()
    {
        Play.ToSelection(server.Url);
        // Set straight to 5 so the next-level click moves to 6; the four guesses still earn the 12
        // stars the button needs.
        GameManager.currentLevel = 5;
        foreach (var p in Set.Take(4))
        {
            Guessed(p, 3);
        }
        Gm.RunSelectionScreen();
        Step("click nextLevel", "RUN Selection Screen");
        Assert.True(Play.Shows("levelText: LEVEL 6"));
        Assert.Empty(Set);
        // The draw has ended instead of still looking for places.
        Assert.False(Find<DataHandler>().isCreatingNewSet);
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void OptionsMenuRelabelsSwitchesAudioShowsStatsAndExitSaves()
    {
        Play.ToSelection(server.Url);
        // Dropdown entries by index, as the list below reads: 0 German, 1 English, 2 music, 3
        // sounds, 4 new game, 5 stats, 6 exit.
        Play.Input("choose 1");
        Play.Frames(5);
        Assert.True(Play.Shows("optionsDropdown [dropdown, 1]: German | English | Music off | Sounds off | New game | Stats | Exit"));
        Assert.True(Play.Shows(Sixth + "0 of 12"));
        Play.Input("choose 2");
        Play.Input("choose 3");
        Play.Frames(5);
        // Once music and sounds are off, their entries offer to turn them back on, and both prefs
        // hold 0.
        Assert.True(Play.Shows("optionsDropdown [dropdown, 1]: German | English | Music on | Sounds on"));
        Assert.Equal(new[] { 0, 0 }, new[] { PlayerPrefs.GetInt("music"), PlayerPrefs.GetInt("sounds") });
        Play.Input("choose 5");
        // Five levels at 0 of 12 each and a total of 0 of 60 (5 × 12).
        Assert.True(Play.Shows("dynStats: \\n0 / 12\\n0 / 12\\n0 / 12\\n0 / 12\\n0 / 12\\n0 / 60"));
        Play.Input("click statsClose");

        var p = Set[0];
        // Changed in memory only, so the save checked at the end shows that exiting writes the
        // current state.
        p.quizFinished = true;
        Play.Input("choose 6");
        Assert.True(Play.Shows("message: Really quit the game?"));
        // Declining leaves the game running. The second exit, after switching back to German, is
        // accepted, and the quit has been requested two frames later.
        Play.Input("click decline");
        Assert.False(Application.quitRequested);
        Play.Input("choose 0");
        Play.Frames(5);
        Play.Input("choose 6");
        Play.Input("click accept");
        Play.Frames(2);
        Assert.True(Application.quitRequested);
        Assert.True(Saved(p.id, 8, "QUIZ_FINISHED"));
    }

    [Fact]
    public void LanguageSwitchAndNewGameKeepTheLanguageAndResetTheProgress()
    {
        ToLevelTwo(server.Url);
        Play.Input("choose 1");
        Play.Frames(3);
        // With English chosen, message 3 and the active quiz data are the English ones.
        Assert.StartsWith("Start a new game?", (string)DataHandler.jsonMessage_node["MESSAGES"][3]);
        Assert.Equal((string)DataHandler.jsonQuiz_en_node["QUESTIONS"][0][0]["Q"], (string)DataHandler.jsonQuiz_node["QUESTIONS"][0][0]["Q"]);
        Play.Input("choose 0");
        Play.Frames(3);
        Assert.True(Play.Shows(Sixth + "0 von 12"));
        // Back in German, the active quiz matches the German file again.
        Assert.Equal((string)DataHandler.jsonQuiz_de_node["QUESTIONS"][0][0]["Q"], (string)DataHandler.jsonQuiz_node["QUESTIONS"][0][0]["Q"]);
        // English is chosen again before the new game to show that it keeps the language while
        // resetting level, stars, the sets and every place's marker score.
        Play.Input("choose 1");
        Play.Frames(3);
        Play.Input("choose 4");
        Play.Input("click accept");
        Play.Until(() => Play.Shows("startButton [button]"));
        Play.Input("click startButton");
        Assert.True(Play.Shows("levelText: LEVEL 1"));
        Assert.True(Play.Shows(Sixth + "0 of 12"));
        Assert.Equal(new[] { 1, 0, 0, 0 }, new[] { PlayerPrefs.GetInt("currentLevel"), PlayerPrefs.GetInt("lvl1"), PlayerPrefs.GetInt("reset"), GameManager.currentStars });
        Assert.Equal("en", PlayerPrefs.GetString("language"));
        Assert.Equal(5, Ids("LEVELSET_IDS", 1).Length);
        Assert.Empty(Ids("LEVELSET_IDS", 2));
        Assert.All(Set, p => Assert.Equal(0, (int)Saved(p.id, 10, "MARKER_SCORE")));
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void MusicAndSoundsFollowTheScreensAndTheirSettings()
    {
        Play.ToSelection(server.Url);
        var p = Set[0];
        // Confirmation sounds counted before PlayHit's first click; the panorama stage expects
        // exactly one more.
        int clicks = Audio.buttonConfirm.oneShotCount;
        PlayHit(p, stage =>
        {
            if (stage == "panorama")
            {
                Play.Frames(2);
                Assert.True(Audio.clock.isPlaying);
                Assert.Equal("channel2solo", Channels);
                Assert.Equal(clicks + 1, Audio.buttonConfirm.oneShotCount);
            }
            if (stage == "map")
            {
                Assert.True(Audio.locationOnMap.isPlaying);
                Assert.Equal("channel3solo", Channels);
            }
            if (stage == "pressed")
            {
                Assert.True(Audio.suspenseLoop.isPlaying);
                Assert.Equal(1, Audio.locationConfirm.oneShotCount);
                Assert.Equal("ch3_ch4_full", Channels);
                Play.Frames(11);
                Assert.Equal("channel4solo", Channels);
            }
        });
        Assert.True(Audio.ambientWoBeat.isPlaying);
        Assert.Equal("channel3solo", Channels);
        Play.Input("click quizButton");
        Assert.True(Audio.quizAmbient.isPlaying);
        Assert.Equal("channel4solo", Channels);
        // Button 0 may be right or wrong for the question drawn, so only the count of the two
        // answer sounds together is checked.
        Play.Input("click 0");
        Assert.Equal(1, Audio.quizTrue.oneShotCount + Audio.quizFalse.oneShotCount);
        // A question with an INFO text shows the info button and the others show a message; either
        // one closes back to the screen where the start menu loop plays.
        Play.Input(Play.Shows("questionInfo [button]") ? "click questionInfo" : "click DefaultMessageAsPrompt");
        Assert.True(Audio.startMenuLoop.isPlaying);
        Assert.Equal("channel1solo", Channels);

        // Music and sounds off: both groups switch to their off snapshots and the loops stop.
        Play.Input("choose 2");
        Play.Input("choose 3");
        Play.Frames(5);
        Assert.Equal("musicOffSnapshot", AudioMixerSnapshot.active["Music"].name);
        Assert.Equal("soundsOffSnapshot", AudioMixerSnapshot.active["Sounds"].name);
        Assert.False(Audio.startMenuLoop.isPlaying || Audio.quizAmbient.isPlaying);
        clicks = Audio.buttonConfirm.oneShotCount;
        // With sounds off the place click plays no confirmation and the clock stays silent, yet
        // the channel snapshot still moves to channel 2.
        Step("click " + Set[1].mybutton.name, "Display Message: 5");
        Play.Input("click DefaultMessageAsPrompt");
        Play.Frames(5);
        Assert.False(Audio.clock.isPlaying);
        Assert.Equal("channel2solo", Channels);
        Assert.Equal(clicks, Audio.buttonConfirm.oneShotCount);

        // Turning music back on during the panorama restarts the clock with no frame in between.
        Play.Input("choose 2");
        Assert.Equal("musicOnSnapshot", AudioMixerSnapshot.active["Music"].name);
        Assert.True(Audio.clock.isPlaying);
    }

    /// <summary>
    /// Alpha of the Image's CanvasRenderer, the value CrossFadeAlpha tweens; the Image's color is
    /// not changed by it.
    /// </summary>
    static float Alpha(GameObject go) => go.GetComponent<Image>().canvasRenderer.GetAlpha();

    [Fact]
    public void ScreensShowPromptsTransitionLoadingArrowFooterTimeoutAndExposure()
    {
        Play.ToSelection(server.Url);
        var overlay = Ui.transitionOverlay;
        var line = Ui.quizQuestBack.GetComponent<ButtonAppNav>().line;
        var panel = Find<Map>().resultPanel;
        PlayHit(Set[0], stage =>
        {
            if (stage == "prompt")
            {
                Assert.True(Play.Shows("DefaultMessageAsPrompt(Clone) [button]: Schau dich gut um"));
                Assert.True(UserInterface.overlay.activeSelf && overlay.activeSelf);
                // The transition overlay starts opaque and has gone nine frames later.
                Assert.Equal(1f, Alpha(overlay));
                Play.Frames(9);
                Assert.False(overlay.activeSelf);
            }
            if (stage == "panorama")
            {
                Assert.False(UserInterface.overlay.activeSelf || UserInterface.defaultMessageAsPrompt.activeSelf);
            }
            if (stage == "map")
            {
                Play.Frames(10);
                // The arrow's alpha reads 0.5 after 10 frames and 1 twelve frames after that,
                // compared to 2 decimal places.
                Assert.Equal(0.5f, Alpha(Ui.markerArrow), 2);
                Play.Frames(12);
                Assert.Equal(1f, Alpha(Ui.markerArrow), 2);
            }
            if (stage == "ok")
            {
                // The load text shows while the distance is computed. Eleven frames later the
                // symbol has gone and the result panel is up; 35 frames after that the panel still
                // waits with Weiter hidden, which PlayHit then waits for.
                Assert.True(Play.Shows("loadText: Entfernung wird berechnet ..."));
                Play.Frames(11);
                Assert.False(UserInterface.loadSymbol.activeSelf);
                Assert.True(panel.activeSelf);
                Play.Frames(35);
                Assert.True(panel.activeSelf && !Ui.buttonMapWeiterGO.activeSelf);
            }
        });
        Assert.False(panel.activeSelf);
        // The back button's line shows on the quiz-or-quest screen and hides once the button is
        // clicked.
        Assert.True(line.activeSelf);
        Play.Input("click quizQuestBack");
        Assert.False(line.activeSelf);
        // After going back, the skybox exposure keeps changing within 0.85 to 1.15.
        float exposure = RenderSettings.skybox.GetFloat("_Exposure");
        Play.Frames(3);
        Assert.InRange(RenderSettings.skybox.GetFloat("_Exposure"), 0.85f, 1.15f);
        Assert.NotEqual(exposure, RenderSettings.skybox.GetFloat("_Exposure"));
        Assert.Contains("debugText: ", PlayerInput.Look());
    }

    [Fact]
    public void DebugModeSetOnInTheSceneShowsTheDebugText()
    {
        Play.Boot(server.Url);
        // Switched on after boot but before the first prompt. Path.Combine joins the folder with
        // the platform's separator, while the file name follows a "/" as the expected text has it.
        Find<DebugMode>().debugModeOn = true;
        Play.Until(Play.Prompted);
        Assert.True(Play.Shows("debugText: jsonPath:" + Path.Combine(Play.Data, "local") + "/localData.json | "));
    }
}
