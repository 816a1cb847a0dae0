// The start's entry points (host side, not part of the game): boots the engine stand-in with scene 0 and
// runs frames. Public for the tests.
using System.IO;
using UnityEngine;
using DeadMosquito.AndroidGoodies;

public static class Game
{
    // A fresh engine: the data folder as persistentDataPath, the server's base address (null keeps the
    // code's own addresses), the prefabs, scene 0 registered and loaded.
    public static void Boot(string dataFolder, string serverUrl)
    {
        EngineHost.Reset();
        PlayerInput.Reset();
        Directory.CreateDirectory(dataFolder);
        Application.SetPersistentDataPath(Path.GetFullPath(dataFolder));
        AGGPS.Reset();
        Screen.SetResolution(1080, 1920, false);
        SceneBuilder.RegisterPrefabs();
        EngineHost.RegisterScene("Main", root => SceneBuilder.Build(root, serverUrl));
        EngineHost.LoadScene();
    }

    // Each frame: the pending input's next step, then one engine frame of dt seconds.
    public static void Run(int frames, float dt)
    {
        for (int i = 0; i < frames && !Application.quitRequested; i++)
        {
            PlayerInput.Advance();
            EngineHost.Step(dt);
        }
    }
}
