// Stand-in for BoneLib: the player's rig, set by the start on a scene load, and BoneMenu's pages.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BoneLib
{
    public static class Player
    {
        public static Transform Head;
        public static RigManager RigManager;
    }

    // The game's root component of the player's rig.
    public class RigManager : Component { }
}

namespace BoneLib.BoneMenu
{
    public class Page(string name)
    {
        public static readonly Page Root = new Page("Root");
        public readonly string Name = name;
        public readonly List<Page> Pages = new List<Page>();
        public readonly List<(string Name, Action Action)> Buttons = new List<(string, Action)>();

        public Page CreatePage(string name, Color color)
        {
            Pages.Add(new Page(name));
            return Pages[^1];
        }

        public void CreateFunction(string name, Color color, Action action) => Buttons.Add((name, action));
    }
}
