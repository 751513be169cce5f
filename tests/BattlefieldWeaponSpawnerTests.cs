/*
 * Runs the built module end to end. Each test writes a config, feeds frame commands to the stub
 * game through standard input, then checks what the game printed and what the module wrote to
 * log.txt. Play copies the build into a new temporary folder on every call, so runs share no
 * files. Play also sets the log field as a side effect, so a test must read log only after the
 * matching Play.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BattlefieldWeaponSpawner.Tests {
    public class BattlefieldWeaponSpawnerTests {
        private string log;

        // Plays a battle in a fresh copy of the built game with the given config; returns what it printed.
        private string Play (string weaponElement, string frames) {
            string built = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../game"));
            string game = Directory.CreateTempSubdirectory().FullName;
            foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories)) {
                string copy = Path.Combine(game, Path.GetRelativePath(built, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string module = game + "/Modules/BattlefieldWeaponSpawner/";
            // The copy may carry a log.txt from the build, so it is deleted first; the log read
            // afterwards then holds only this run's lines.
            File.Delete(module + "log.txt");
            File.WriteAllText(module + "BattlefieldWeaponSpawnerConfig.xml", "<config>" + weaponElement + "</config>");
            Process process = Process.Start(new ProcessStartInfo("dotnet", game + "/bin/Win64_Shipping_Client/TaleWorlds.dll") {
                RedirectStandardInput = true, RedirectStandardOutput = true
            });
            // Every run opens with a battle whose player holds iron_sword, ahead of the test's own
            // frames.
            process.StandardInput.Write("mission iron_sword\n" + frames);
            process.StandardInput.Close();
            // Output is read to the end before WaitForExit, since waiting first could block if the
            // game fills the redirected pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            log = File.ReadAllText(module + "log.txt");
            Directory.Delete(game, true);
            return output;
        }

        [Fact]
        public void PressDropsHeldWeaponAndWieldsConfiguredOneOncePerBattle () {
            // The first press drops iron_sword and wields the axe, and the second press in that
            // battle prints nothing. After leave, the new battle's player is unarmed, so the next
            // press wields the axe again with no drop line.
            Assert.Equal("Player drops iron_sword\nPlayer wields battle_axe\nPlayer wields battle_axe\n", Play("<weapon_id value=\"battle_axe\"/>", "press Slash\npress Slash\nleave\nmission\npress Slash\n"));
            Assert.Contains("BattlefieldWeaponSpawner initialized", log);
        }

        [Fact]
        public void UnknownWeaponIdShowsErrorOnEveryPress () {
            Assert.Equal("Message: Error loading no_such_item\nMessage: Error loading no_such_item\n", Play("<weapon_id value=\"no_such_item\"/>", "press Slash\npress Slash\n"));
        }

        [Fact]
        public void BadConfigLogsErrorAndDisablesKey () {
            // An empty config and an unclosed tag both leave the key doing nothing, so nothing is
            // printed.
            Assert.Equal("", Play("", "press Slash\n"));
            Assert.Contains("no weapon_id element found", log);
            Assert.Contains("failed to initialize", log);

            Assert.Equal("", Play("<unclosed>", "press Slash\n"));
            Assert.Contains("unclosed", log);
            Assert.Contains("failed to initialize", log);
        }

        [Fact]
        public void PressWithoutPlayerAgentIsIgnoredUntilAgentIsBack () {
            Assert.Equal("Player wields battle_axe\n", Play("<weapon_id value=\"battle_axe\"/>", "die\npress Slash\nmission\npress Slash\n"));
        }
    }
}
