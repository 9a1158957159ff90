using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyvoNo.Triglav.Tests
{
    /// <summary>
    /// Each test starts as a new run of the program: a fresh engine, the game's static state as
    /// at start, and its own empty PlayerPrefs file.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "triglav-tests-" + Guid.NewGuid().ToString("N") + ".json");

        protected TestBase()
        {
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsPath);
            Engine.Reset();
            resetGameStatics();
        }

        static Dictionary<FieldInfo, object> s_Initial;

        /// <summary>Every static field of the game back to what it held before the first test (collections copied).</summary>
        protected static void resetGameStatics()
        {
            if (s_Initial == null)
            {
                s_Initial = new Dictionary<FieldInfo, object>();
                foreach (Type t in typeof(Universe).Assembly.GetTypes())
                {
                    if (t.IsGenericTypeDefinition) continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsLiteral && !f.IsInitOnly) s_Initial[f] = copy(f.GetValue(null));
                    }
                }
            }
            foreach (KeyValuePair<FieldInfo, object> field in s_Initial) field.Key.SetValue(null, copy(field.Value));
        }

        static object copy(object value)
        {
            if (value is Array a) return a.Clone();
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate || !(value is IEnumerable)) return value;
            return Activator.CreateInstance(value.GetType(), value);
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            if (File.Exists(prefsPath)) File.Delete(prefsPath);
        }
    }
}
