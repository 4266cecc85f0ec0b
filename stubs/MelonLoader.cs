// Stand-in for MelonLoader, the mod loader: MelonInfo, MelonMod, its logger and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace MelonLoader
{
    public class MelonInfoAttribute(Type type, string name, string version, string author) : Attribute
    {
        public readonly Type SystemType = type;
        public readonly string Name = name;
    }

    public abstract class MelonMod
    {
        public MelonLogger.Instance LoggerInstance { get; internal set; }

        public virtual void OnInitializeMelon() { }
        public virtual void OnSceneWasInitialized(int buildIndex, string sceneName) { }
    }

    public static class MelonLogger
    {
        public class Instance(string name)
        {
            public void Msg(string text) => Console.WriteLine($"[{name}] {text}");
        }
    }

    public static class MelonCoroutines
    {
        private static readonly List<IEnumerator> running = new List<IEnumerator>();

        // As in Unity, a routine runs at once up to its first yield.
        public static void Start(IEnumerator routine)
        {
            if (routine.MoveNext()) running.Add(routine);
        }

        internal static void Step()
        {
            foreach (IEnumerator routine in running.ToArray())
                if (!routine.MoveNext()) running.Remove(routine);
        }
    }
}
