using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Each test starts on a fresh engine with its own data folder. The engine is static, so every test class
    // is in the "engine" collection and no two run at the same time.
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            Host.Reset();
            Host.DataPath = Path.Combine(Path.GetTempPath(), GetType().Name + "_" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Host.Reset();
            if (Directory.Exists(Host.DataPath))
                Directory.Delete(Host.DataPath, true);
        }

        // Frames until done holds (at most frames of them); fails if it never does.
        protected static void Until(Func<bool> done, int frames = 8000)
        {
            for (var i = 0; i < frames && !done(); i++)
                Host.Frame();
            Assert.True(done());
        }

        // A key pressed for one frame and released in the next.
        protected static void PressKey(KeyCode key)
        {
            Host.SetKey(key, true);
            Host.Frame();
            Host.SetKey(key, false);
            Host.Frame();
        }
    }
}
