// Test helpers: an empty scene on the engine stand-in, frames run on the test's thread.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Engine
{
    /// <summary>Starts an empty scene with fresh settings.</summary>
    public static void Empty()
    {
        PlayerPrefs.FilePath = System.IO.Path.GetTempFileName();
        System.IO.File.Delete(PlayerPrefs.FilePath);
        EngineHost.RegisterScene(99, () => { });
        EngineHost.Start(99);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineHost.RunFrame();
    }

    public static bool Until(Func<bool> condition, float seconds = 10) => EngineHost.Run(condition, seconds);

    /// <summary>Sets or reads a serialized field as the inspector would.</summary>
    public static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);

    public static T Get<T>(object target, string field) => (T)Field(target.GetType(), field).GetValue(target);

    private static FieldInfo Field(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, name);
    }
}
