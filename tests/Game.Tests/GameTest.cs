using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine afresh with its own persistentDataPath, so no saved progress is shared.
public abstract class GameTest
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Engine.Log = TextWriter.Null;
        Engine.Reset();
        UnityEngine.Random.InitState(7);
    }

    protected string Play(string commands, params string[] args)
    {
        StringWriter output = new StringWriter();
        Program.Run(args, new StringReader(commands), output);
        return output.ToString();
    }
}
