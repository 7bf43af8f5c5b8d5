/*
 * Stand-in for RimWorld, not the game: the host's loading of one mod folder. It loads the
 * assemblies in Assemblies/, reads the ThingDefs under Defs/ into DefDatabase, creates each
 * designator that Patches/ adds to specialDesignatorClasses, and then runs the static constructor
 * of every [StaticConstructorOnStartup] class in the mod's assemblies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using UnityEngine;

namespace Verse
{
    public static class ModLoader
    {
        public static List<Designator> LoadMod(string modFolder)
        {
            List<Assembly> assemblies = Directory.GetFiles(Path.Combine(modFolder, "Assemblies"), "*.dll").Select(Assembly.LoadFrom).ToList();
            foreach (XElement node in ReadAll(modFolder, "Defs").Elements("ThingDef"))
            {
                string iconPath = Path.Combine(modFolder, "Textures", node.Element("uiIconPath").Value + ".png");
                // Each ThingDef must carry defName, label, description, thingClass, passability
                // and uiIconPath, since a missing element throws here; RimWorld leaves an absent
                // field at its default.
                DefDatabase<ThingDef>.Add(new ThingDef
                {
                    defName = node.Element("defName").Value,
                    label = node.Element("label").Value,
                    description = node.Element("description").Value,
                    thingClass = FindType(assemblies, node.Element("thingClass").Value),
                    passability = Enum.Parse<Traversability>(node.Element("passability").Value),
                    forbiddable = node.Descendants("li").Any(li => (string)li.Attribute("Class") == "CompProperties_Forbiddable"),
                    uiIcon = File.Exists(iconPath) ? new Texture2D() : null
                });
            }

            List<Designator> designators = ReadAll(modFolder, "Patches").Elements("Operation")
                .Where(operation => operation.Element("xpath").Value.EndsWith("/specialDesignatorClasses"))
                .SelectMany(operation => operation.Element("value").Elements("li"))
                .Select(li => (Designator)Activator.CreateInstance(FindType(assemblies, li.Value))).ToList();

            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(StaticConstructorOnStartupAttribute))))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }

            return designators;
        }

        private static IEnumerable<XElement> ReadAll(string modFolder, string folder)
        {
            return Directory.GetFiles(Path.Combine(modFolder, folder), "*.xml", SearchOption.AllDirectories).Select(file => XDocument.Load(file).Root);
        }

        private static Type FindType(List<Assembly> assemblies, string name)
        {
            return assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
        }
    }
}
