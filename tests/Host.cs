using System;
using System.IO;
using HostStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KarmaClimb.Tests
{
    // Loads the plugin once for the process, as the example does, with a config file that widens the
    // right panel by 100 and asks for the hierarchy log; the log is kept for the tests to read.
    internal static class Host
    {
        internal static readonly StringWriter Output = new StringWriter();

        static Host()
        {
            string config = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, KarmaClimbPlugin.PluginGuid + ".cfg"),
                "[Eclipse menu]\nRightPanelExtraWidth = 100\n\n[Debug]\n# logged once\nLogEclipseMenuHierarchy = true\n");
            Console.SetOut(Output);
            new GameObject("BepInEx_Manager").AddComponent<KarmaClimbPlugin>();
            Game.Boot();
        }

        internal static string Log => Output.ToString();

        internal static void Load() { }
    }
}
