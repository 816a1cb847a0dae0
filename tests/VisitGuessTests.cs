// Jobs 4 and 5: visit a place's panorama, guess where it is on the map.
using System.Globalization;
using System.Linq;
using Lean.Touch;
using UnityEngine;
using Xunit;

[Collection("game")]
public class VisitGuessTests
{
    readonly ContentServer server;

    public VisitGuessTests(ContentServer server)
    {
        this.server = server;
    }

    /// <summary>
    /// Finds a place in the GameManager's current set by its numeric id. First throws if that id is
    /// not in the set.
    /// </summary>
    static PointOfInterest Place(int id)
    {
        var gm = SceneBuilder.root.GetComponentInChildren<GameManager>();
        return gm.currentSet.Select(g => g.GetComponent<PointOfInterest>()).First(p => p.id == id);
    }

    /// <summary>
    /// Reads one saved field of a place. Each field has its own index together with its key, as in
    /// the calls below: 17 with PANO_FINISHED, 10 with MARKER_SCORE, 13 and 14 with the marker
    /// position.
    /// </summary>
    static SimpleJSON.JSONNode Saved(int id, int index, string key)
    {
        return Play.SaveData()["POINTSOFINTEREST"][id][index][key];
    }

    // The screen point of map position (x, y) in metres, as typed.
    static string At(float x, float y)
    {
        // Map origin plus metres times the map scale; for example, (x, y) becomes the origin plus
        // (x·scale, y·scale). The "R" format with the invariant culture gives a float that
        // round-trips exactly and always uses a decimal point, as PlayerInput parses it.
        var p = SceneBuilder.MapOrigin + new Vector3(x, y, 0) * SceneBuilder.MapScale;
        return p.x.ToString("R", CultureInfo.InvariantCulture) + " " + p.y.ToString("R", CultureInfo.InvariantCulture);
    }

    static bool Message(string text)
    {
        // Matches the default message prompt by a prefix of its text.
        return Play.Shows("DefaultMessageAsPrompt(Clone) [button]: " + text);
    }

    // The place's button, the start prompt (short view), the end prompt, on to the marker map.
    static void Visit(int id)
    {
        // The short toggle cuts the panorama to 3 s, which is 30 frames of 0.1 s. That is why 40
        // frames are enough before the end prompt.
        Play.Input("click " + Place(id).mybutton.name);
        Play.Until(() => Message("Schau"));
        Play.Input("click shortPanoramaToggle");
        Play.Input("click DefaultMessageAsPrompt");
        Play.Until(() => Message("Die Zeit ist um"), 40);
        Play.Input("click DefaultMessageAsPrompt");
        Assert.True(Play.Shows("marker [button]"));
        // One more frame lets the marker run its Start before any pointer reaches it.
        Play.Frames(1); // the marker's Start, before any pointer reaches it (as in the engine)
    }

    /// <summary>
    /// Moves the guess dx metres along x only, so the distance to the place is |dx|.
    /// </summary>
    static void TapAndOK(int id, float dx)
    {
        var p = Place(id);
        Play.Input("click marker");
        Play.Input("tap " + At(p.map_x + dx, p.map_y));
        Play.Input("click buttonMarkerOK");
    }

    [Fact]
    public void VisitShowsThePanoramaCountsDownAndOpensTheMarkerMap()
    {
        Play.ToSelection(server.Url);
        var particles = SceneBuilder.root.GetComponentInChildren<Particles>();
        var timer = GameManager.timerPanel.GetComponent<Timer>();
        var clock = SceneBuilder.root.GetComponentInChildren<AudioManager>().clock;

        Play.Input("click " + Place(3).mybutton.name); // downloaded panorama, rain
        Play.Until(() => Message("Schau dich gut um"));
        // The place is marked active as soon as its start prompt shows, while PANO_FINISHED is
        // still false.
        Assert.True((bool)Saved(3, 1, "ACTIVE"));
        Assert.False((bool)Saved(3, 17, "PANO_FINISHED"));
        Assert.True(particles.rain.activeSelf);
        Assert.False(particles.snow.activeSelf || particles.leafs.activeSelf || particles.fireworks.activeSelf);
        // 30 frames are 3 s at the fixed step of 0.1 s. By then the downloaded panorama has
        // replaced the default skybox.
        Play.Frames(30);
        Assert.NotNull(RenderSettings.skybox.mainTexture);
        Assert.NotSame(TextureManager.defaultSkyboxTexture, RenderSettings.skybox.mainTexture);
        // The timer still shows its full 15 s, because the countdown has not started before the
        // prompt is accepted.
        Assert.True(Play.Shows("timerText: 15"));

        Play.Input("click DefaultMessageAsPrompt");
        Play.Frames(50);
        // 50 frames are 5 s, so 15 − 5 leaves about 10 s. The fill is 10/15, about 0.667, inside
        // 0.63 to 0.7. The text shows the rounded-up value.
        Assert.InRange(timer.timeLeft, 9.5f, 10.5f);
        Assert.True(Play.Shows("timerText: " + Mathf.CeilToInt(timer.timeLeft)));
        Assert.InRange(timer.circularImage.fillAmount, 0.63f, 0.7f);
        Assert.True(clock.isPlaying);
        // PANO_FINISHED is already saved during the countdown.
        Assert.True((bool)Saved(3, 17, "PANO_FINISHED"));

        // About 10 s, or 100 frames, remain, so 110 frames allow for slack.
        Play.Until(() => Message("Die Zeit ist um"), 110);
        Assert.Same(TextureManager.defaultSkyboxTexture, RenderSettings.skybox.mainTexture);
        Play.Input("click DefaultMessageAsPrompt");
        Assert.True(Play.Shows("marker [button]"));
        Assert.False(GameManager.timerPanel.activeSelf);
        Assert.False(particles.rain.activeSelf);
        Assert.False((bool)Saved(3, 3, "MARKER_SET"));
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void PanoramaShortToggleGyroTapHandoverAndSwipeToggle()
    {
        Play.ToSelection(server.Url);
        var timer = GameManager.timerPanel.GetComponent<Timer>();
        var player = GameObject.FindWithTag("Player").transform;
        var touch = player.GetComponent<LeanPitchYawSmooth>();
        Play.Input("click " + Place(1).mybutton.name);
        Play.Until(() => Message("Schau"));
        Play.Input("click shortPanoramaToggle");
        // Each click switches the total time between 3 and 15. The third click leaves it at 3.
        Assert.Equal(3, timer.totalTime);
        Play.Input("click shortPanoramaToggle");
        Assert.Equal(15, timer.totalTime);
        Play.Input("click shortPanoramaToggle");
        Play.Input("click DefaultMessageAsPrompt");
        // Input.gyro is static and shared by all tests, so finally sets its attitude back whatever
        // fails.
        try
        {
            Input.gyro.attitude = Quaternion.Euler(0, 40, 0);
            var before = player.rotation;
            Play.Frames(3);
            Assert.NotEqual(before, player.rotation);
            // While the gyro steers, touch control is off.
            Assert.False(touch.enabled);

            // A tap hands control to touch, and after that gyro changes no longer turn the player.
            Play.Input("tap 540 960");
            Play.Frames(1);
            Assert.True(touch.enabled);
            Input.gyro.attitude = Quaternion.Euler(0, -40, 0);
            before = player.rotation;
            Play.Frames(3);
            Assert.Equal(before, player.rotation);

            // This toggle switches back to the gyro, which turns the player again.
            Play.Input("click gyroSwipeToggle");
            Assert.False(touch.enabled);
            Play.Frames(3);
            Assert.NotEqual(before, player.rotation);
            Play.Input("click gyroSwipeToggle");
            Assert.True(touch.enabled);
        }
        finally
        {
            Input.gyro.attitude = Quaternion.identity;
        }
        // The short 3 s view has already partly run during the frames above, so 30 frames suffice.
        Play.Until(() => Message("Die Zeit ist um"), 30);
    }

    [Fact]
    public void GuessByDragScoresThreeStarsAndContinuesToQuizOrQuest()
    {
        Play.ToSelection(server.Url);
        Visit(2);
        // The OK button appears only once the marker has been placed.
        Assert.False(Play.Shows("buttonMarkerOK"));
        var p = Place(2);
        // Dragging the marker onto the place's own position gives a distance of about zero.
        Play.Input("drag marker " + At(p.map_x, p.map_y));
        Assert.True(Play.Shows("buttonMarkerOK [button]"));
        Assert.True(Play.Shows("markerMapHint: Tippe auf die Karte"));
        Play.Input("click buttonMarkerOK");
        Play.Until(() => Play.Shows("resultText"));
        // Look shows the line break as a backslash and an n, which the escaped \\n in the pattern
        // matches.
        Assert.Matches(@"resultText: Entfernung: \d+m\\nVolltreffer! 3 Sterne.", PlayerInput.Look().Single(l => l.StartsWith("resultText")));
        Assert.True(GameObject.FindWithTag("Map").GetComponent<Map>().area.gameObject.activeSelf);
        Assert.False(Play.Shows("buttonMapWeiterGO"));
        // The continue button appears within 45 frames, or 4.5 s, and the result text is gone by
        // then.
        Play.Until(() => Play.Shows("buttonMapWeiterGO [button]"), 45);
        Assert.False(Play.Shows("resultText"));
        Play.Input("click buttonMapWeiterGO");
        Assert.True(Play.Shows("quizButton [button]"));

        Assert.True((bool)Saved(2, 3, "MARKER_SET"));
        Assert.True((bool)Saved(2, 7, "MARKER_FINISHED"));
        Assert.Equal(3, (int)Saved(2, 10, "MARKER_SCORE"));
        // The saved marker position may differ by up to 2 m from the place.
        Assert.InRange((float)Saved(2, 13, "MARKER_LOC_X"), p.map_x - 2, p.map_x + 2);
        Assert.InRange((float)Saved(2, 14, "MARKER_LOC_Y"), p.map_y - 2, p.map_y + 2);
        Assert.Empty(Play.Errors());

        // The area's x holds the distance and its y stays 0, also after a second start.
        float distance = Saved(2, 15, "AREA_LOC_X");
        Assert.Equal(0f, (float)Saved(2, 16, "AREA_LOC_Y"));
        Play.Boot(server.Url, Play.Data);
        Play.Until(() => Play.Shows("startButton [button]"));
        Assert.NotEqual(0f, distance);
        // After the restart, the place's area centre is read back from the saved AREA_LOC_X.
        Assert.Equal(distance, Place(2).areaCenterX);
    }

    // The bands: 400 or less 3 stars, over 400 up to 1100 one star, over 1100 none.
    [Theory]
    [InlineData(20, 3, "Volltreffer! 3 Sterne.")]
    [InlineData(-400, 3, "Sehr gut! 3 Sterne.")]
    [InlineData(401, 1, "Nicht schlecht! 1 Stern.")]
    [InlineData(1100, 1, "Nicht schlecht! 1 Stern.")]
    public void GuessIsScoredByItsDistance(float dx, int score, string verdict)
    {
        // Each case starts from a new data folder, so no earlier guess affects the score.
        Play.ToSelection(server.Url);
        Visit(1);
        TapAndOK(1, dx);
        Play.Until(() => Play.Shows("resultText"));
        // The distance is shown rounded up to whole metres. For example, dx −400 shows 400m and is
        // still in the 3-star band.
        Assert.True(Play.Shows("resultText: Entfernung: " + Mathf.CeilToInt(System.Math.Abs(dx)) + "m\\n" + verdict));
        Assert.Equal(score, (int)Saved(1, 10, "MARKER_SCORE"));
        // A scored guess of 1 or 3 stars leaves the place unfinished.
        Assert.False((bool)Saved(1, 2, "TOTAL_FINISHED"));
    }

    // Over 1100: the "too far" message waits for the player (the end prompt's accept must not answer it),
    // then the selection screen with the place finished.
    [Fact]
    public void GuessTooFarWaitsOnTheMessageAndFinishesThePlace()
    {
        Play.ToSelection(server.Url);
        Visit(1);
        // 1101 is the smallest whole-metre distance just past the 1100 band.
        TapAndOK(1, 1101);
        Play.Until(() => Message("Leider zu weit daneben"));
        // 2 s later the message is still there, so it does not close by itself.
        Play.Frames(20);
        Assert.True(Message("Leider zu weit daneben"));
        Assert.False(GameManager.thumbPanel.activeSelf);
        Play.Input("click DefaultMessageAsPrompt");
        Assert.True(GameManager.thumbPanel.activeSelf);
        // The finished place's button stays on the selection screen but can no longer be clicked.
        Assert.True(Play.Shows(Place(1).mybutton.name + " [button, not interactable]"));
        Assert.True((bool)Saved(1, 2, "TOTAL_FINISHED"));
        Assert.True((bool)Saved(1, 7, "MARKER_FINISHED"));
        Assert.Equal(0, (int)Saved(1, 10, "MARKER_SCORE"));
    }

    // Continue's branches: panorama finished and no marker set -> the marker map at once (here after a
    // second start); marker finished -> the quiz-or-quest screen.
    [Fact]
    public void SecondClickGoesToTheMarkerMapThenToQuizOrQuest()
    {
        Play.ToSelection(server.Url);
        // Visit ends on the marker map without a guess, so the restart finds the panorama finished
        // and no marker set.
        Visit(4);
        Play.Boot(server.Url, Play.Data);
        Play.Until(() => Play.Shows("startButton [button]"));
        Play.Input("click startButton");
        string button = Place(4).mybutton.name;
        Play.Input("click " + button);
        // Clicking the place goes straight to the marker map, with no timer.
        Play.Frames(2);
        Assert.True(Play.Shows("marker [button]"));
        Assert.False(GameManager.timerPanel.activeSelf);

        TapAndOK(4, 0);
        Play.Until(() => Play.Shows("buttonMapWeiterGO [button]"), 60);
        Play.Input("click buttonMapWeiterGO");
        // Back on the selection screen, the place's marker is now finished, so its button opens
        // the quiz-or-quest screen.
        Play.Input("click quizQuestBack");
        Play.Input("click " + button);
        Assert.True(Play.Shows("quizButton [button]"));
        Assert.False(Play.Shows("marker [button]"));
    }

    [Fact]
    public void PinchZoomScalesTheMapOnlyWhenEnabled()
    {
        Play.ToSelection(server.Url);
        Visit(5);
        var map = GameObject.FindWithTag("Map");
        // The zoom component is added here, and at first its zoom is off.
        var zoom = map.AddComponent<PinchZoom>();
        try
        {
            // Two fingers 300 px apart move to 200 px apart.
            Input.SetTouches(
                new Touch { position = new Vector2(440, 900), deltaPosition = new Vector2(50, 0), phase = TouchPhase.Moved },
                new Touch { position = new Vector2(640, 900), deltaPosition = new Vector2(-50, 0), phase = TouchPhase.Moved });
            Play.Frames(1);
            // With zoom off, the same touches leave the scale unchanged.
            Assert.Equal(SceneBuilder.MapScale, map.transform.localScale.x);
            zoom.pinchZoomEnabled = true;
            Play.Frames(1);
            // Each frame with these touches adds 50 to the scale on both axes; assertions compare
            // to 3 decimals.
            Assert.Equal(SceneBuilder.MapScale + 50, map.transform.localScale.x, 3);
            Assert.Equal(SceneBuilder.MapScale + 50, map.transform.localScale.y, 3);
            Play.Frames(1);
            // The touches stay set, so a second frame adds another 50.
            Assert.Equal(SceneBuilder.MapScale + 100, map.transform.localScale.x, 3);
        }
        finally
        {
            // Clears the shared touches so later tests start without them.
            Input.SetTouches();
        }
    }
}
