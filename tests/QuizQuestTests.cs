// Jobs 6 and 7: the quiz and the GPS quest of a place.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Lean.Touch;
using UnityEngine;
using Xunit;

/// <summary>
/// Shares the "game" collection with LevelOptionsTests, so the two classes never run at the same
/// time.
/// </summary>
[Collection("game")]
public class QuizQuestTests
{
    readonly ContentServer server;

    public QuizQuestTests(ContentServer server)
    {
        this.server = server;
    }

    // Start, first place's panorama (short), marker dropped on the place, result, continue: the quiz-or-quest screen.
    PointOfInterest ToQuizOrQuest()
    {
        Play.ToSelection(server.Url);
        Play.Input("click poiButton0");
        Play.Input("click shortPanoramaToggle");
        Play.Until(() => Play.Shows("DefaultMessageAsPrompt"));
        Play.Input("click DefaultMessageAsPrompt");
        Play.Until(() => Play.Logged("Display Message: 4"));
        Play.Input("click DefaultMessageAsPrompt");
        var poi = GameManager.currentPOI.GetComponent<PointOfInterest>();
        Play.Until(() => Play.Shows("marker [button]"));
        Play.Frames(5);
        // The marker is dropped on the place itself with the same mapping as PlayPlace in
        // LevelOptionsTests, and 60 frames pass before OK.
        Play.Input(Invariant($"drag marker {6 + 0.356f * poi.map_x} {426 + 0.356f * poi.map_y}"));
        Play.Frames(60);
        Play.Input("click buttonMarkerOK");
        Play.Until(() => Play.Shows("buttonMapWeiterGO [button]"));
        Play.Input("click buttonMapWeiterGO");
        Assert.True(Play.Shows("quizButton [button]"));
        return poi;
    }

    /// <summary>
    /// Formats the interpolated numbers with a dot for decimals whatever the culture, since the
    /// input line is parsed as text.
    /// </summary>
    static string Invariant(FormattableString s) => s.ToString(CultureInfo.InvariantCulture);

    // A GPS fix standing dx, dy metres from the place.
    static void Gps(PointOfInterest poi, float dx, float dy = 0)
    {
        // dx is added to map_x and dy to map_y before scaling, so both are in map units. Gps(poi,
        // 300, 400) puts the fix 500 from the place, the distance the quest test expects.
        Play.Input(Invariant($"gps {12.97584 + (poi.map_x + dx) / 57762.83} {47.78088 + (poi.map_y + dy) / 86096.26}"));
    }

    static string QuizFile(string lang) => Path.Combine(Play.Data, "local", "qdata_" + lang + ".json");

    /// <summary>
    /// Reads the quiz files on disk, not the loaded data: one SELECTED flag per question, held in
    /// field 3.
    /// </summary>
    static bool[] Asked(string lang)
    {
        var q = SimpleJSON.JSON.Parse(File.ReadAllText(QuizFile(lang)))["QUESTIONS"].AsArray;
        return Enumerable.Range(0, q.Count).Select(i => (bool)q[i][3]["SELECTED"]).ToArray();
    }

    // Marks every question asked but the given one, in both files, so the quiz asks that one.
    static void OnlyUnasked(int index)
    {
        foreach (var lang in new[] { "de", "en" })
        {
            var node = SimpleJSON.JSON.Parse(File.ReadAllText(QuizFile(lang)));
            for (int i = 0; i < node["QUESTIONS"].AsArray.Count; i++)
            {
                // With -1 no index matches, so every question is marked asked.
                node["QUESTIONS"][i][3]["SELECTED"] = i != index;
            }
            File.WriteAllText(QuizFile(lang), node.ToString());
        }
    }

    static SimpleJSON.JSONNode Saved(PointOfInterest poi, string key)
    {
        var fields = Play.SaveData()["POINTSOFINTEREST"][poi.id].AsArray;
        // Looks the key up in every field of the place's saved entry and takes the first field
        // that has it, so callers need no field index.
        return Enumerable.Range(0, fields.Count).Select(i => fields[i][key]).First(v => v != null);
    }

    [Fact]
    public void QuizAsksAnUnaskedQuestionScoresTheAnswerAndReturns()
    {
        var poi = ToQuizOrQuest();
        Play.Input("click quizButton");
        Play.Frames(5);

        var questions = SimpleJSON.JSON.Parse(File.ReadAllText(QuizFile("de")))["QUESTIONS"];
        // Single finds which of the five questions is on screen and fails the test unless exactly
        // one is.
        int asked = Enumerable.Range(0, 5).Single(i => Play.Shows("question: " + questions[i][0]["Q"]));
        var question = questions[asked];
        for (int i = 0; i < question[1]["A"].AsArray.Count; i++)
        {
            Assert.True(Play.Shows(i + " [button]: " + question[1]["A"][i]));
        }
        // Clicks the button numbered with the correct answer's AID, so the answer is right.
        Play.Input("click " + (int)question[2]["AID"]);
        Play.Frames(5);

        // Expects one star, the quiz finished, and only the asked question marked in the file; the
        // English file keeps the same flags.
        Assert.Equal(1, (int)Saved(poi, "QUIZ_SCORE"));
        Assert.True(Saved(poi, "QUIZ_FINISHED"));
        Assert.Equal(Enumerable.Range(0, 5).Select(i => i == asked), Asked("de"));
        Assert.Equal(Asked("de"), Asked("en"));
        Play.Input(Play.Shows("questionInfo [button]") ? "click questionInfo" : "click DefaultMessageAsPrompt");
        Play.Frames(5);
        Assert.True(Play.Shows("poiButton0 [button]"));
        Play.Input("click poiButton0");
        // The place's quiz cannot be started a second time.
        Assert.True(Play.Shows("quizButton [button, not interactable]"));
        Assert.Empty(Play.Errors());
    }

    // Question 0 has an INFO text, question 1 has "na"; AIDs 0 and 1.
    [Theory]
    [InlineData(0, 0, 1, "questionInfo [button]: Der Schatten", "click questionInfo")]
    [InlineData(1, 1, 1, "Richtig!", "click DefaultMessageAsPrompt")]
    [InlineData(0, 2, 0, "Leider falsch.", "click DefaultMessageAsPrompt")]
    public void AnAnswerScoresAndShowsInfoOrMessageThenTheSelection(int question, int button, int score, string shown, string close)
    {
        var poi = ToQuizOrQuest();
        // Only the chosen question is left unasked, so it is the one drawn. The rows answer right
        // with info (question 0, button 0), right without info (1, 1) and wrong (0, 2).
        OnlyUnasked(question);
        Play.Input("click quizButton");
        Play.Frames(5);
        Play.Input("click " + button);
        Play.Frames(5);

        Assert.Equal(score, (int)Saved(poi, "QUIZ_SCORE"));
        Assert.True(Play.Shows(shown));
        Play.Input(close);
        Play.Frames(5);
        Assert.True(Play.Shows("poiButton0 [button]"));
        // The info button does not stay behind on the selection screen.
        Assert.False(Play.Shows("questionInfo"));
    }

    [Fact]
    public void WhenAllAreAskedTheCycleStartsOverInBothLanguages()
    {
        ToQuizOrQuest();
        // With every question asked, the next draw starts over: the shown question becomes the
        // only one marked, in English and German alike.
        OnlyUnasked(-1);
        Play.Input("choose 1");
        Play.Frames(5);
        Play.Input("click quizButton");
        Play.Frames(5);
        var english = SimpleJSON.JSON.Parse(File.ReadAllText(QuizFile("en")))["QUESTIONS"];
        int shown = Enumerable.Range(0, 5).Single(i => Play.Shows("question: " + english[i][0]["Q"]));
        Play.Input("click 0");
        Play.Frames(5);

        Assert.Equal(Enumerable.Range(0, 5).Select(i => i == shown), Asked("en"));
        Assert.Equal(Asked("en"), Asked("de"));
    }

    static int ShownDistance()
    {
        // Parses the text after the label's first space as a whole number; Single fails unless
        // exactly one distance line is on screen.
        var line = PlayerInput.Look().Single(l => l.StartsWith("questDistanceText: "));
        return int.Parse(line.Split(' ')[1]);
    }

    // Quest finished, its star saved, the finish screen; its continue returns to the selection screen.
    static void AssertQuestFinished(PointOfInterest poi)
    {
        Assert.True(Saved(poi, "QUEST_FINISHED"));
        Assert.Equal(1, (int)Saved(poi, "QUEST_SCORE"));
        Play.Input("click questFinishContinue");
        Play.Frames(5);
        Assert.True(Play.Shows("poiButton0 [button]"));
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void QuestShowsTheDistanceAndFinishesWhenWalkedIn()
    {
        var poi = ToQuizOrQuest();
        Gps(poi, 300, 400);
        Play.Input("click questButton");
        // After 51 frames the distance shows, and it follows the next fix with no further frames:
        // 100 for a fix 100 away.
        Play.Frames(51);
        Assert.InRange(ShownDistance(), 500, 502);
        Assert.True(Play.Shows("questPoiThumbnail [button]"));
        Gps(poi, 100);
        Assert.InRange(ShownDistance(), 100, 102);

        // The debug toggle shows and hides the GPS debug text.
        Play.Input("click toggleDebugText");
        Assert.True(Play.Shows("questGPSDebug"));
        Play.Input("click toggleDebugText");
        Assert.False(Play.Shows("questGPSDebug"));
        Play.Input("click questPoiThumbnail");
        Play.Frames(5);
        Assert.True(Play.Shows("panoramaToQuestButton [button]"));
        Assert.False(Play.Shows("questDistanceText"));
        var touch = GameObject.FindWithTag("Player").GetComponent<LeanPitchYawSmooth>();
        Play.Input("tap 540 960");
        Assert.True(touch.enabled);
        Play.Input("click panoramaToQuestButton");
        Play.Frames(5);
        Assert.True(Play.Shows("overrideQuestFinish [button]"));
        // Back in the panorama, the gyro steers again until the first tap hands over to touch.
        Play.Input("click questPoiThumbnail");
        Assert.False(touch.enabled);
        Play.Input("tap 540 960");
        Assert.True(touch.enabled);
        Play.Input("click panoramaToQuestButton");
        Play.Frames(5);

        // The fix is about 14 m away (10 and 10, √200), inside the 30 m finish distance, so the
        // quest finishes.
        Gps(poi, 10, 10);
        Play.Frames(5);
        Assert.True(Play.Shows("questFinishContinue [button]"));
        AssertQuestFinished(poi);
        Play.Input("click poiButton0");
        Assert.True(Play.Shows("questButton [button, not interactable]"));
    }

    // maxDistanceToFinish is 30 m in the scene.
    [Theory]
    [InlineData(28, true)]
    [InlineData(32, false)]
    public void ALocationFinishesOnlyWithinTheFinishDistance(float metres, bool finishes)
    {
        var poi = ToQuizOrQuest();
        // Started 500 away so the quest does not finish at once as in AQuestStartedAtThePlace. The
        // next fix then lies 28 or 32 along map_y, either side of 30.
        Gps(poi, 500);
        Play.Input("click questButton");
        Play.Frames(5);
        Gps(poi, 0, metres);
        Play.Frames(5);

        Assert.Equal(finishes, (bool)Saved(poi, "QUEST_FINISHED"));
        Assert.Equal(finishes, Play.Shows("questFinishContinue"));
    }

    // The first quest of the run, the player already at the place: it finishes for this place.
    [Fact]
    public void AQuestStartedAtThePlaceFinishesAtOnce()
    {
        var poi = ToQuizOrQuest();
        // About 7 m away (5 and 5) before the quest starts, within 30, so it finishes with no
        // further fix.
        Gps(poi, 5, 5);
        Play.Input("click questButton");
        Play.Frames(5);
        AssertQuestFinished(poi);
    }

    [Fact]
    public void OverrideFinishesWithoutADistance()
    {
        var poi = ToQuizOrQuest();
        // 800 away, far outside the finish distance, so only the override can finish the quest.
        Gps(poi, 800);
        Play.Input("click questButton");
        Play.Frames(5);
        Play.Input("click overrideQuestFinish");
        Play.Frames(5);
        AssertQuestFinished(poi);
    }

    [Fact]
    public void WithGpsOffTheQuestShowsTheMessageAndReturns()
    {
        ToQuizOrQuest();
        // With GPS off, the quest shows the message instead of starting, and closing it returns to
        // the selection screen with no quest controls left.
        Play.Input("gps off");
        Play.Input("click questButton");
        Play.Frames(5);

        Assert.True(Play.Shows("DefaultMessageAsPrompt(Clone) [button]: Bitte schalte GPS ein"));
        Play.Input("click DefaultMessageAsPrompt");
        Assert.True(Play.Shows("poiButton0 [button]"));
        Assert.False(Play.Shows("DefaultMessageAsPrompt"));
        Assert.False(Play.Shows("overrideQuestFinish"));
    }
}
