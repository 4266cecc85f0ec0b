// Stand-in for the game and its loader: loads the mods named on the command line, shows their
// menu pages, then answers typed lines.
using BoneLib;
using BoneLib.BoneMenu;
using MelonLoader;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Game
{
    private const float FrameTime = 0.02f;
    private static readonly List<MelonMod> mods = new List<MelonMod>();
    private static int sceneIndex;

    public static void Main(string[] args)
    {
        foreach (string path in args) LoadMod(Assembly.LoadFrom(path));
        foreach (Page page in Page.Root.Pages)
        {
            Console.WriteLine($"Page: {page.Name}");
            foreach (var button in page.Buttons) Console.WriteLine($"  {button.Name}");
        }
        string line;
        while ((line = Console.ReadLine()) != null) Do(line.Trim());
    }

    public static void LoadMod(Assembly assembly)
    {
        MelonInfoAttribute info = assembly.GetCustomAttribute<MelonInfoAttribute>();
        if (info == null)
        {
            Console.WriteLine($"{assembly.GetName().Name}: no MelonInfo, so no mod");
            return;
        }
        MelonMod mod = (MelonMod)Activator.CreateInstance(info.SystemType);
        mod.LoggerInstance = new MelonLogger.Instance(info.Name);
        mods.Add(mod);
        // Only OnInitializeMelon is called here; the real loader also calls the per-frame MelonMod
        // callbacks, which this stub never does, stepping only coroutines in Wait.
        mod.OnInitializeMelon();
    }

    public static void Do(string line)
    {
        string[] w = line.Split(' ');
        float seconds = 0f;
        if (w[0] == "load" && w.Length > 1) LoadScene(line[5..].Trim());
        else if (w[0] == "spawn" && (w.Length == 4 || w.Length == 5 && w[4] == "kinematic")
            && float.TryParse(w[1], out float x) && float.TryParse(w[2], out float y) && float.TryParse(w[3], out float z))
            Spawn(new Vector3(x, y, z), w.Length == 5);
        else if (w[0] == "wait" && w.Length == 2 && float.TryParse(w[1], out float s)) seconds = s;
        else if (line == "show") Show();
        else if (!Press(line)) Console.WriteLine($"Unknown: {line}");
        Wait(seconds);
    }

    public static void LoadScene(string name)
    {
        foreach (GameObject old in GameObject.Scene.ToArray()) UnityEngine.Object.Destroy(old);
        GameObject rig = new GameObject("RigManager");
        Player.RigManager = rig.AddComponent<RigManager>();
        Player.Head = new GameObject("Head").transform;
        Player.Head.parent = rig.transform;
        Player.Head.position = new Vector3(0f, 1.7f, 0f);
        Spawn(new Vector3(0.3f, 1.2f, 0f), false, "Rig body").transform.parent = rig.transform;
        // Unlike a Unity build index, which stays fixed for a scene, this counter rises with every
        // load, so loading Hub twice gives 0 then 1.
        int index = sceneIndex++;
        foreach (MelonMod mod in mods) mod.OnSceneWasInitialized(index, name);
    }

    public static Rigidbody Spawn(Vector3 at, bool kinematic, string name = "Prop")
    {
        GameObject prop = new GameObject(name);
        prop.transform.position = at;
        prop.AddComponent<Collider>();
        Rigidbody body = prop.AddComponent<Rigidbody>();
        body.isKinematic = kinematic;
        return body;
    }

    public static bool Press(string label)
    {
        Action action = Page.Root.Pages.SelectMany(p => p.Buttons).FirstOrDefault(b => b.Name == label).Action;
        action?.Invoke();
        return action != null;
    }

    // At least one frame, as the game never stands still between two acts.
    public static void Wait(float seconds)
    {
        for (int i = 0; i == 0 || i < Math.Round(seconds / FrameTime); i++)
        {
            Time.time += FrameTime;
            Physics.Simulate(FrameTime);
            MelonCoroutines.Step();
        }
    }

    private static void Show()
    {
        foreach (GameObject go in GameObject.Scene)
            Console.WriteLine($"{go.name} at {go.transform.position} scale {go.transform.localScale}"
                + (go.GetComponent<Rigidbody>() is Rigidbody b ? $" velocity {b.velocity} spin {b.angularVelocity.magnitude:F2}" : "")
                + (go.GetComponent<MeshRenderer>() is MeshRenderer r ? $" shader {r.material.shader.name} colour {r.material.color}" : "")
                + (go.GetComponent<Light>() is Light l ? $" {l.type} light colour {l.color} intensity {l.intensity:F2} range {l.range}" : ""));
    }
}
