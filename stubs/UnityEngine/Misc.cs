// Stand-in for Unity's Camera, renderers, materials, PlayerPrefs (kept in a plain file) and the
// coroutine yield instructions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => World.objects
            .Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>())
            .FirstOrDefault(c => c != null && c.enabled);
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Kept between launches in one file in the user's local application data folder, a line
    /// "int|string, key, value" (tab-separated) each: read at the first use, written at each Set.
    /// </summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.Create), "unity-player-prefs");
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t', 3)).ToDictionary(p => p[0] + "\t" + p[1], p => p[2])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue) => Values.GetValueOrDefault("int\t" + key) is string v ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Set("int\t" + key, value.ToString());
        public static string GetString(string key, string defaultValue) => Values.GetValueOrDefault("string\t" + key) ?? defaultValue;
        public static void SetString(string key, string value) => Set("string\t" + key, value);

        /// <summary>Forgets every value and keeps the next ones in memory only, never in the file.</summary>
        internal static void Forget()
        {
            values = new Dictionary<string, string>();
            file = null;
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal Func<bool> ready;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }
}
