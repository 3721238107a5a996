// Stand-in for the game's IL2CPP layer (Il2CppSystem, Il2CppInterop) and its FluffyUnderware extensions,
// which can't be had here: only the members that src/ calls.
using System;

namespace Il2CppSystem
{
    /// <summary>A wrapped delegate that converts from System.Action, as Il2CppInterop's does.</summary>
    public class Action<T>
    {
        readonly System.Action<T> action;
        Action(System.Action<T> action) => this.action = action;
        public static implicit operator Action<T>(System.Action<T> action) => new(action);
        public void Invoke(T obj) => action(obj);
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class List<T> : System.Collections.Generic.List<T>
    {
        /// <summary>The number of stored items, the field the IL2CPP list keeps.</summary>
        public int _size => Count;
    }
}

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public class Il2CppReferenceArray<T>
    {
        readonly T[] items;
        public Il2CppReferenceArray(long size) => items = new T[size];
        public int Length => items.Length;
        public T this[int index] { get => items[index]; set => items[index] = value; }
    }
}

namespace Il2CppFluffyUnderware.DevTools.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>Destroys a GameObject or a Component at the end of the frame.</summary>
        public static void Destroy(this UnityEngine.Object obj) => UnityEngine.Object.Destroy(obj);
    }
}

// Namespaces that src/ imports and takes nothing from. A namespace reaches another assembly only
// through a type, so each holds one empty internal type.
namespace Il2CppInterop.Runtime.Injection { internal static class Empty { } }
namespace Il2CppFishNet.Connection { internal static class Empty { } }
namespace Il2CppScheduleOne.ObjectScripts { internal static class Empty { } }
namespace Il2CppScheduleOne.PlayerScripts { internal static class Empty { } }
namespace Il2CppScheduleOne.Persistence { internal static class Empty { } }
