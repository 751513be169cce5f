// Stand-in for the game's own program: registers the game's items, loads each module as its
// SubModule.xml says, then runs one frame a line of standard input and ticks every submodule in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.MountAndBlade {
    public static class Game {
        public static void Main () {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            foreach (string id in File.ReadAllLines("Items.txt")) {
                MBObjectManager.Instance.RegisterObject(id, new ItemObject(id));
            }

            List<MBSubModuleBase> subModules = new List<MBSubModuleBase>();
            foreach (string module in Directory.GetDirectories("../../Modules")) {
                foreach (XElement subModule in XDocument.Load(Path.Combine(module, "SubModule.xml")).Descendants("SubModule")) {
                    string dll = Path.GetFullPath(Path.Combine(module, "bin/Win64_Shipping_Client", subModule.Element("DLLName").Attribute("value").Value));
                    MBSubModuleBase instance = (MBSubModuleBase)Assembly.LoadFrom(dll).CreateInstance(subModule.Element("SubModuleClassType").Attribute("value").Value);
                    instance.OnSubModuleLoad();
                    subModules.Add(instance);
                }
            }

            string line;
            while ((line = Console.ReadLine()) != null) {
                string[] words = line.Split(' ');
                string argument = words.Length > 1 ? words[1] : null;
                Input.pressedKey = null;
                if (words[0] == "mission") {
                    Mission.Current = new Mission();
                    Agent.Main = new Agent(argument == null ? null : MBObjectManager.Instance.GetObject<ItemObject>(argument));
                }
                else if (words[0] == "press" && Enum.TryParse(argument, out InputKey key)) {
                    Input.pressedKey = key;
                }
                else if (words[0] == "die") {
                    Agent.Main = null;
                }
                else if (words[0] == "leave") {
                    Mission.Current = null;
                    Agent.Main = null;
                }

                foreach (MBSubModuleBase subModule in subModules) {
                    // Every tick passes a fixed 0.016 seconds, unlike the game, which passes the
                    // time the frame actually took.
                    subModule.OnApplicationTick(0.016f);
                }
            }
        }
    }
}
