// Stand-in for MelonLoader, which can't run here: the mod base class, the logger, coroutines, preferences
// saved as TOML (through Samboy063.Tomlet), and MelonHost, which does the loader's part: it loads a mod
// assembly, applies its Harmony patches, loads scenes and runs frames. One mod runs at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using HarmonyLib;
using Tomlet;
using Tomlet.Models;
using UnityEngine;

namespace MelonLoader.Utils
{
    public static class MelonEnvironment
    {
        public static string UserDataDirectory => Path.Combine(Directory.GetCurrentDirectory(), "UserData");
    }
}

namespace MelonLoader
{
    public abstract class MelonMod
    {
        public virtual void OnInitializeMelon() { }
        public virtual void OnSceneWasInitialized(int buildIndex, string sceneName) { }
        public virtual void OnUpdate() { }
    }

    /// <summary>Names the mod of an assembly: the loader creates that type and loads no assembly without one.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class MelonInfoAttribute : Attribute
    {
        public Type SystemType { get; }

        public MelonInfoAttribute(Type type, string name, string version, string author) => SystemType = type;
    }

    public static class MelonLogger
    {
        public static void Msg(string txt) => Console.WriteLine(txt);
        public static void Warning(string txt) => Console.WriteLine("[Warning] " + txt);
        public static void Error(string txt) => Console.WriteLine("[Error] " + txt);
    }

    public static class MelonCoroutines
    {
        sealed class Routine { public IEnumerator steps; public float wakeAt; public int frame; }

        static readonly List<Routine> routines = new();

        /// <summary>Runs the routine to its first yield, as Unity does, then once a frame.</summary>
        public static object Start(IEnumerator routine)
        {
            var started = new Routine { steps = routine };
            routines.Add(started);
            Advance(started);
            return started;
        }

        static void Advance(Routine routine)
        {
            if (!routine.steps.MoveNext()) { routines.Remove(routine); return; }
            routine.frame = Time.frameCount;
            routine.wakeAt = Time.time + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0f);
        }

        internal static void Step()
        {
            foreach (var routine in routines.ToArray())
                if (routine.frame != Time.frameCount && Time.time >= routine.wakeAt) Advance(routine);
        }

        public static void Stop(object routine) => routines.Remove((Routine)routine);

        internal static void StopAll() => routines.Clear();
    }

    public static class MelonPreferences
    {
        public static MelonPreferences_Category CreateCategory(string identifier) => new(identifier);
    }

    public class MelonPreferences_Category
    {
        readonly string identifier;
        readonly List<MelonPreferences_Entry> entries = new();
        string filePath;
        TomlTable saved;

        internal MelonPreferences_Category(string identifier) => this.identifier = identifier;

        /// <summary>Reads the file if it exists; its values win over the defaults of entries made after.</summary>
        public void SetFilePath(string filePath)
        {
            this.filePath = filePath;
            if (!File.Exists(filePath)) return;
            var document = new TomlParser().Parse(File.ReadAllText(filePath));
            saved = document.ContainsKey(identifier) ? document.GetSubTable(identifier) : null;
        }

        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value, string display_name = null, string description = null, bool is_hidden = false)
        {
            var value = saved is not null && saved.ContainsKey(identifier) ? TomletMain.To<T>(saved.GetValue(identifier)) : default_value;
            var entry = new MelonPreferences_Entry<T> { Identifier = identifier, Value = value };
            entries.Add(entry);
            return entry;
        }

        /// <summary>Writes the whole category.</summary>
        public void SaveToFile()
        {
            var table = new TomlTable();
            foreach (var entry in entries) table.PutValue(entry.Identifier, TomletMain.ValueFrom(entry.BoxedValue));
            var document = TomlDocument.CreateEmpty();
            document.PutValue(identifier, table);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllText(filePath, document.SerializedValue);
        }
    }

    public abstract class MelonPreferences_Entry
    {
        public string Identifier { get; internal set; }
        internal abstract object BoxedValue { get; }
    }

    public class MelonPreferences_Entry<T> : MelonPreferences_Entry
    {
        public T Value { get; set; }
        internal override object BoxedValue => Value;
    }

    /// <summary>
    /// The loader's part. Loading a mod starts a new run: it creates the MelonMod that the assembly's MelonInfo
    /// names (an assembly without one loads nothing), applies the assembly's Harmony patches (once a process)
    /// and calls OnInitializeMelon.
    /// </summary>
    public static class MelonHost
    {
        static readonly string[] scenes = { "Menu", "Main", "Tutorial" };
        static readonly HashSet<Assembly> patched = new();
        static MelonMod mod;

        public static MelonMod LoadMod(Assembly assembly)
        {
            MelonCoroutines.StopAll();
            var info = assembly.GetCustomAttribute<MelonInfoAttribute>();
            if (info == null)
            {
                mod = null;
                MelonLogger.Error(assembly.GetName().Name + " has no MelonInfo attribute; no mod loaded.");
                return null;
            }
            mod = (MelonMod)Activator.CreateInstance(info.SystemType);
            if (patched.Add(assembly)) new Harmony(assembly.GetName().Name).PatchAll(assembly);
            mod.OnInitializeMelon();
            return mod;
        }

        /// <summary>Drops the last scene's objects and static state, builds the scene, then tells the mod.</summary>
        public static void LoadScene(string name, int seed)
        {
            UnityEngine.Object.UnloadScene();
            Il2CppScheduleOne.GameScenes.Build(name, seed);
            mod?.OnSceneWasInitialized(Array.IndexOf(scenes, name), name);
        }

        public static void Frame()
        {
            mod?.OnUpdate();
            MelonCoroutines.Step();
            UnityEngine.Object.DestroyPending();
            Time.frameCount++;
            Time.time += Time.deltaTime;
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--) Frame();
        }
    }
}
