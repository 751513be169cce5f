// Stand-in for the game's TaleWorlds assemblies: only the members the module calls, printing to the
// console what the player would see.
using System;
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.Engine;

namespace TaleWorlds.DotNet {
    public abstract class NativeObject {
    }
}

namespace TaleWorlds.Engine {
    public class Scene : TaleWorlds.DotNet.NativeObject {
    }
}

namespace TaleWorlds.InputSystem {
    public enum InputKey {
        Slash
    }

    public static class Input {
        internal static InputKey? pressedKey;

        public static bool IsKeyPressed (InputKey key) {
            return pressedKey == key;
        }
    }
}

namespace TaleWorlds.ObjectSystem {
    public class MBObjectManager {
        public static MBObjectManager Instance { get; } = new MBObjectManager();
        private Dictionary<string, object> objects = new Dictionary<string, object>();

        internal void RegisterObject (string id, object obj) {
            objects[id] = obj;
        }

        public T GetObject<T> (string id) where T : class {
            return objects.GetValueOrDefault(id) as T;
        }
    }
}

namespace TaleWorlds.Core {
    public enum EquipmentIndex {
        WeaponItemBeginSlot,
        ExtraWeaponSlot
    }

    public class ItemObject {
        public string StringId { get; }
        public WeaponComponentData PrimaryWeapon { get; }

        public ItemObject (string id) {
            StringId = id;
            PrimaryWeapon = new WeaponComponentData(this);
        }
    }

    public class WeaponComponentData {
        public ItemObject Item { get; }

        public WeaponComponentData (ItemObject item) {
            Item = item;
        }
    }

    public class Banner {
        /// <summary>
        /// The seed is ignored and the banner is empty, unlike the game, which builds a random
        /// banner from the seed.
        /// </summary>
        public static Banner CreateRandomBanner (int seed) {
            return new Banner();
        }
    }

    public struct MissionWeapon {
        public ItemObject Item { get; }

        public MissionWeapon (ItemObject item, Banner banner) {
            Item = item;
        }
    }

    public class InformationMessage {
        public string Information { get; }

        public InformationMessage (string information) {
            Information = information;
        }
    }

    public static class InformationManager {
        private static List<InformationMessage> messages = new List<InformationMessage>();

        public static void DisplayMessage (InformationMessage message) {
            messages.Add(message);
            Console.WriteLine("Message: " + message.Information);
        }

        public static void ClearAllMessages () {
            messages.Clear();
        }
    }
}

namespace TaleWorlds.MountAndBlade {
    public abstract class MBSubModuleBase {
        protected internal virtual void OnSubModuleLoad () {
        }

        protected internal virtual void OnApplicationTick (float dt) {
        }
    }

    public class Mission {
        public static Mission Current { get; internal set; }
        public Scene Scene { get; } = new Scene();
    }

    public class Agent {
        public static Agent Main { get; internal set; }
        private MissionWeapon[] slots = new MissionWeapon[2];

        internal Agent (ItemObject item) {
            slots[0] = new MissionWeapon(item, null);
        }

        public bool HasWeapon () {
            return Array.Exists(slots, weapon => weapon.Item != null);
        }

        /// <summary>
        /// The flag is ignored and the weapon only leaves its slot, unlike the game, where a
        /// dropped weapon falls into the scene as an item.
        /// </summary>
        public void HandleDropWeapon (bool flag, EquipmentIndex slot) {
            Console.WriteLine("Player drops " + slots[(int)slot].Item?.StringId);
            slots[(int)slot] = default;
        }

        public void EquipWeaponToExtraSlotAndWield (ref MissionWeapon weapon) {
            slots[(int)EquipmentIndex.ExtraWeaponSlot] = weapon;
            Console.WriteLine("Player wields " + weapon.Item.StringId);
        }
    }
}
