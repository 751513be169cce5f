/*
 * Reads a weapon id once at load from an XML config beside the module. Then, while a mission with
 * a scene is running, pressing the slash key gives that item to the player's agent, dropping
 * whatever sits in its first weapon slot. After one successful spawn, the key does nothing until
 * the mission ends; leaving the mission clears the flag, so the next mission allows one more
 * spawn. If the id fails to load, ticking does nothing. Status and errors are appended to a log
 * file in the module folder.
 */
using System;
using System.IO;
using System.Xml.Linq;
using TaleWorlds.Core;
using TaleWorlds.DotNet;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using TaleWorlds.Engine;

namespace BattlefieldWeaponSpawner {
    public class BattlefieldWeaponSpawner : MBSubModuleBase {
        /// <summary>
        /// This relative path resolves against the process working directory, as does the config
        /// path.
        /// </summary>
        private const string LogFile = "../../Modules/BattlefieldWeaponSpawner/log.txt";
        private string weaponID;
        /// <summary>
        /// Set only after a successful spawn, and cleared only on a tick when there is no current
        /// mission or the module is uninitialized.
        /// </summary>
        private bool weaponSpawned;
        private InputKey inputKey;
        private bool submoduleInitialized;

        protected override void OnSubModuleLoad() {
            weaponSpawned = false;
            inputKey = InputKey.Slash;
            weaponID = LoadWeaponID();

            if (weaponID != null) {
                submoduleInitialized = true;
                DumpLog("BattlefieldWeaponSpawner initialized");
            }
            else {
                submoduleInitialized = false;
                DumpLog("BattlefieldWeaponSpawner failed to initialize");
            }
        }

        /// <summary>
        /// A mission whose scene is still null neither listens for the key nor resets the flag.
        /// </summary>
        protected override void OnApplicationTick(float dt) {
            if (submoduleInitialized && Mission.Current != null) {
                if (Mission.Current.Scene != null) {
                    if (!weaponSpawned) {
                        InputListener();
                    }
                } 
            }
            else {
                if (weaponSpawned) {
                    weaponSpawned = false;
                }
            }
        }

        private void InputListener () {
            if (Input.IsKeyPressed(inputKey)) {
                SpawnWeapon();
            }
        }

        private void SpawnWeapon () {
            if (Agent.Main == null) {
                return;
            }

            // If no item matches the id, or the item has no primary weapon, the id is shown as an
            // error and the flag stays clear, so pressing the key again retries.
            ItemObject item = MBObjectManager.Instance.GetObject<ItemObject>(weaponID);

            if (item != null && item.PrimaryWeapon != null) {
                InformationManager.ClearAllMessages();
                MissionWeapon weapon = new MissionWeapon(item.PrimaryWeapon.Item, Banner.CreateRandomBanner(-1));

                // This drops the item in the first weapon slot, which may not be the one being
                // wielded.
                if (Agent.Main.HasWeapon()) {
                    Agent.Main.HandleDropWeapon(false, EquipmentIndex.WeaponItemBeginSlot);
                }
                Agent.Main.EquipWeaponToExtraSlotAndWield(ref weapon);
                weaponSpawned = true;
            }
            else {
                InformationManager.DisplayMessage(new InformationMessage("Error loading " + weaponID));
            }
        }

        private string LoadWeaponID () {
            string loadedWeaponID = null;
            string customMessage = null;

            try {
                XDocument configDoc = XDocument.Load("../../Modules/BattlefieldWeaponSpawner/BattlefieldWeaponSpawnerConfig.xml");
                if (configDoc != null) {
                    // Matching is by exact element name, so the file must look like a config root
                    // holding a weapon_id element with a value attribute.
                    XElement configRootNode = configDoc.Element("config");
                    if (configRootNode != null) {
                        XElement weaponIDNode = configRootNode.Element("weapon_id");
                        if (weaponIDNode != null) {
                            XAttribute weaponIDAttribute = weaponIDNode.Attribute("value");
                            if (weaponIDAttribute != null) {
                                loadedWeaponID = weaponIDAttribute.Value;
                            }
                            else {
                                customMessage = "BattlefieldWeaponSpawner error: no weapon_id value found, make sure you give the XML element a value";
                            }
                        }
                        else {
                            customMessage = "BattlefieldWeaponSpawner error: no weapon_id element found, make sure you didn't delete this XML element";
                        }
                    }
                    else {
                        customMessage = "BattlefieldWeaponSpawner error: no config element found, make sure you didn't delete this XML element";
                    }
                }
                else {
                    customMessage = "BattlefieldWeaponSpawner error: could not load BattlefieldWeaponSpawnerConfig.xml, make sure you didn't move it after installing the mod";
                }
            }
            catch (Exception e) {
                // A missing or malformed file throws here, leaving loadedWeaponID null, so the
                // module stays disabled.
                DumpLog(e.Message);
            }

            // Logged after the try block, so each failed check writes one entry; when an exception
            // was caught, only its message is logged.
            if (customMessage != null) {
                DumpLog(customMessage);
            }

            // An empty value attribute still returns a non-null empty id, so the module
            // initializes and the failure only shows when the key is pressed.
            return loadedWeaponID;
        }

        static void DumpLog (string message) {
            File.AppendAllText(LogFile, FormatLogEntry(message));
        }

        static string FormatLogEntry (string logMessage) {
            // Each entry is a carriage return, then time and date on one line, the message
            // indented by a tab, and a dashed separator.
            string entry = "\r" + DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongDateString() + "\n";
            entry = entry + "\t" + logMessage + "\n";
            entry += "-------------------------------\n";
            return entry;
        }
    }
}
