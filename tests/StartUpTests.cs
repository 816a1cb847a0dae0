// Jobs 1 to 3: start-up, content update, image download.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class StartUpTests
{
    readonly ContentServer server;

    public StartUpTests(ContentServer server)
    {
        this.server = server;
    }

    /// <summary>
    /// Reads the level's set from saveData.json on disk, not from the running game, and turns the
    /// JSON array of IDs into an int[] in saved order. For example, SetOfLevel(1) gives the five
    /// IDs of level 1.
    /// </summary>
    static int[] SetOfLevel(int level)
    {
        var ids = Play.SaveData()["LEVELSET_IDS"][level].AsArray;
        return Enumerable.Range(0, ids.Count).Select(i => (int)ids[i]).ToArray();
    }

    [Fact]
    public void FirstStartUpdatesDownloadsAndOpensTheSelectionScreen()
    {
        // Accepts both prompts, first the update and then the download, and clicks start. This
        // leaves the game on the selection screen with a new data folder.
        Play.ToSelection(server.Url);

        // Boot sets the local version to 14, so 15 here shows that the accepted update stored the
        // server's version.
        Assert.Equal(15, PlayerPrefs.GetInt("version"));
        // After the update, the local message file holds this line. The declined-update test
        // checks that it is absent.
        Assert.Contains("Wähle deinen nächsten Ort", File.ReadAllText(Path.Combine(Play.Data, "local", "msg_de.json")));
        foreach (var id in new[] { "03", "04", "05" })
        {
            Assert.True(File.Exists(Path.Combine(Play.Data, "local", "thumbnails", id + ".png")));
            Assert.True(File.Exists(Path.Combine(Play.Data, "local", "textures", id + ".jpg")));
        }
        var set = SetOfLevel(1);
        // Sorted first, so the IDs 1 to 5 may be saved in any order.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, set.OrderBy(i => i));
        var buttons = SceneBuilder.root.GetComponentsInChildren<PoiButton>();
        Assert.Equal(5, buttons.Length);
        // Each button's image is set, which shows that the downloaded thumbnails reached the
        // buttons.
        Assert.All(buttons, b => Assert.NotNull(b.GetComponent<UnityEngine.UI.RawImage>().texture));
        Assert.False(GameManager.startPanel.activeSelf);
        Assert.True(Play.Shows("levelText: LEVEL 1"));
        // Errors collects only log lines that start with "Error", so any such line fails the test.
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void SecondStartRestoresTheSetWithoutCopyOrPrompt()
    {
        Play.ToSelection(server.Url);
        var set = SetOfLevel(1);
        string data = Play.Data;

        // Passing the same data folder makes this a restart. Boot resets the statics but keeps the
        // saved files, version and set.
        Play.Boot(server.Url, data);
        Play.Until(() => Play.Shows("startButton [button]"));

        // The version already matches, so the start must skip both the JSON copy and the prompt.
        Assert.True(Play.Logged("The latest version is installed"));
        Assert.False(Play.Logged("JSONs copied"));
        Assert.False(Play.Logged("Display Prompt"));
        // Array equality is ordered, so the restored set must keep the saved order, both in the
        // GameManager and on disk.
        Assert.Equal(set, gameManagerSet());
        Assert.Equal(set, SetOfLevel(1));
    }

    static int[] gameManagerSet()
    {
        // Finds the GameManager by its tag and copies its current list of IDs.
        return GameObject.FindWithTag("GameManager").GetComponent<GameManager>().currentSetIDList.ToArray();
    }

    [Fact]
    public void DeclinedUpdateAndDownloadKeepTheLocalData()
    {
        // Declining takes two prompts: the update prompt first, then the download prompt, which
        // comes after "Downloadsize" is logged.
        Play.Boot(server.Url);
        Play.Until(Play.Prompted);
        Play.Input("click decline");
        Play.Until(() => Play.Logged("Downloadsize"));
        Play.Until(Play.Prompted);
        Play.Input("click decline");
        Play.Until(() => Play.Shows("startButton [button]"));

        Assert.Equal(14, PlayerPrefs.GetInt("version"));
        Assert.DoesNotContain("Wähle deinen nächsten Ort", File.ReadAllText(Path.Combine(Play.Data, "local", "msg_de.json")));
        Assert.Empty(Directory.GetFiles(Path.Combine(Play.Data, "local", "thumbnails")));
        // Even without the update, the local data still gives level 1 a set of five places.
        Assert.Equal(5, SetOfLevel(1).Length);

        // A place whose panorama is neither bundled nor downloaded: the skybox stays as it is.
        Play.Input("click startButton");
        var set = GameObject.FindWithTag("GameManager").GetComponent<GameManager>().currentSet;
        // Single throws unless exactly one member of the current set is named "03". Its button
        // opens that place.
        Play.Input("click " + set.Single(g => g.name == "03").GetComponent<PointOfInterest>().mybutton.name);
        Play.Until(() => Play.Logged("Start Panorama of POI: 3"));
        Assert.Same(TextureManager.defaultSkyboxTexture, RenderSettings.skybox.mainTexture);
        // The only error expected is the one for the missing texture.
        Assert.Equal(new[] { "Error: Texture is null :( ." }, Play.Errors());
    }

    [Fact]
    public void OfflineStartReachesTheSelectionScreen()
    {
        // A loopback URL other than the fixture's server, so no content arrives and the game logs
        // "Not Connected".
        Play.Boot("http://127.0.0.1:9/");
        // Offline, only one prompt is declined before the start button appears.
        Play.Until(Play.Prompted);
        Assert.True(Play.Logged("Not Connected"));
        Play.Input("click decline");
        Play.Until(() => Play.Shows("startButton [button]"));
        Play.Input("click startButton");

        Assert.False(GameManager.startPanel.activeSelf);
        Assert.Equal(5, SetOfLevel(1).Length);
        // No update happened, so the version Boot set is kept.
        Assert.Equal(14, PlayerPrefs.GetInt("version"));
    }
}
