/*
 * Stand-in for RimWorld, not the game: defs, things and how they are made, spawned and destroyed,
 * the map tool base class, Log, and the UI calls: DrawFieldEdges records its cells, MouseCell
 * returns the cell the host set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Verse
{
    public class Def
    {
        public string defName;
        public string label;
        public string description;

        public string LabelCap
        {
            get { return char.ToUpper(label[0]) + label.Substring(1); }
        }
    }

    public class SoundDef : Def
    {
    }

    public enum Traversability
    {
        Standable,
        PassThroughOnly,
        Impassable
    }

    public class ThingDef : Def
    {
        public Type thingClass;
        public Texture2D uiIcon;
        public Traversability passability;
        public bool forbiddable;
    }

    public static class DefDatabase<T> where T : Def
    {
        private static readonly Dictionary<string, T> defs = new Dictionary<string, T>();

        public static void Add(T def)
        {
            defs[def.defName] = def;
        }

        public static T GetNamedSilentFail(string defName)
        {
            return defs.TryGetValue(defName, out T def) ? def : null;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartupAttribute : Attribute
    {
    }

    public enum DestroyMode
    {
        Vanish
    }

    public class Thing
    {
        public ThingDef def;
        internal bool forbidden;

        public IntVec3 Position { get; set; }
        public Map Map { get; private set; }
        public bool Spawned { get { return Map != null; } }
        public bool Destroyed { get; private set; }
        public RimWorld.Faction Faction { get; private set; }

        public void SetFaction(RimWorld.Faction newFaction)
        {
            Faction = newFaction;
        }

        public virtual void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            Map = map;
            map.Register(this, true);
        }

        public virtual void Destroy(DestroyMode mode)
        {
            if (Spawned)
            {
                Map.Register(this, false);
                Map = null;
            }

            Destroyed = true;
        }
    }

    public class Building : Thing
    {
    }

    public class Pawn : Thing
    {
        /// <summary>
        /// Settable here; in RimWorld Dead and Downed are read-only and come from the pawn's
        /// health.
        /// </summary>
        public bool Dead { get; set; }
        public bool Downed { get; set; }
    }

    public static class ThingMaker
    {
        public static Thing MakeThing(ThingDef def)
        {
            Thing thing = (Thing)Activator.CreateInstance(def.thingClass);
            thing.def = def;
            return thing;
        }
    }

    public static class GenSpawn
    {
        public static Thing Spawn(Thing thing, IntVec3 cell, Map map)
        {
            thing.Position = cell;
            thing.SpawnSetup(map, false);
            return thing;
        }
    }

    public struct AcceptanceReport
    {
        public bool Accepted { get; private set; }
        public string Reason { get; private set; }

        public static implicit operator AcceptanceReport(bool accepted)
        {
            return new AcceptanceReport { Accepted = accepted };
        }

        public static implicit operator AcceptanceReport(string reason)
        {
            return new AcceptanceReport { Reason = reason };
        }
    }

    public static class Log
    {
        public static void Error(string text)
        {
            Console.Error.WriteLine(text);
        }
    }

    public static class Find
    {
        public static Map CurrentMap;
    }

    public static class UI
    {
        public static IntVec3 mouseCell = IntVec3.Invalid;

        public static IntVec3 MouseCell()
        {
            return mouseCell;
        }
    }

    public static class GenDraw
    {
        public static List<IntVec3> lastFieldEdges;

        public static void DrawFieldEdges(List<IntVec3> cells)
        {
            lastFieldEdges = cells;
        }
    }

    public abstract class Designator
    {
        public string defaultLabel;
        public string defaultDesc;
        public Texture2D icon;
        public bool useMouseIcon;
        public SoundDef soundSucceeded;

        public Map Map { get { return Find.CurrentMap; } }

        public abstract AcceptanceReport CanDesignateCell(IntVec3 cell);

        public abstract void DesignateSingleCell(IntVec3 cell);

        public virtual void SelectedUpdate()
        {
        }
    }
}

namespace UnityEngine
{
    public class Texture2D
    {
    }
}
