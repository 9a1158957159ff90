using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyvoNo.Triglav.Tests
{
    /// <summary>
    /// Each test starts on a fresh engine with its own empty PlayerPrefs file.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "triglav-tests-" + Guid.NewGuid().ToString("N") + ".json");

        protected TestBase()
        {
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsPath);
            Engine.Reset();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            if (File.Exists(prefsPath)) File.Delete(prefsPath);
        }
    }
}
