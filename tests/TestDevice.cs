using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.gallenia.anative;
using NativeComm;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine and Android device for each test, with its own saved preferences, and the
/// log of what the code and the device wrote.
/// </summary>
static class TestDevice
{
    public static readonly List<string> Log = new List<string>();

    static readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests");

    static TestDevice()
    {
        if (Directory.Exists(Folder))
            Directory.Delete(Folder, true);
        Application.logMessageReceived += (text, stackTrace, type) => Log.Add(type == LogType.Log ? text : type + ": " + text);
    }

    public static void New(bool tv = false)
    {
        Application.persistentDataPath = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
        ANative.reset();
        ANative.tv = tv;
        Restart();
    }

    /// <summary>
    /// The app starts again on the same device: the scene and the singletons go; the saved
    /// preferences and the device's state stay.
    /// </summary>
    public static void Restart()
    {
        Engine.Reset();
        Application.platform = RuntimePlatform.Android;
        Log.Clear();
        ClearStatic(typeof(NComm), "instance");
    }

    public static void ClearStatic(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
    }

    public static void Frames(int count = 20)
    {
        Engine.RunFrames(count);
    }

    public static bool Logged(string part)
    {
        return Log.Any(l => l.Contains(part));
    }

    public static string[] Errors
    {
        get { return Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).ToArray(); }
    }
}
