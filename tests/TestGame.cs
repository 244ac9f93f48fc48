using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Each test boots the game from a clean engine, with its own persistent data folder.
    public abstract class TestGame : IDisposable
    {
        protected readonly string DataPath;

        protected TestGame()
        {
            Engine.Reset();
            ProjectContext.Reset();
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        }

        protected GameStart Boot()
        {
            return GameStart.Boot();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            ProjectContext.Reset();
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
