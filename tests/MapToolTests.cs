/*
 * Checks the map editing commands that load, save, shuffle and delete a stage's coins and traps.
 * Saved layouts are .bytes files under the Resources ObjectDatas folders; the test reads them back
 * with BinaryFormatter as lists of pick and trap data, compares them with the scene, and deletes
 * them so that no test files are left behind.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

namespace Zensator.DreamRunning.Tests
{
    public class MapToolTests : Play
    {
        /// <summary>
        /// Builds the path of a saved layout, for example CoinObjectDatas/test_1.bytes under the
        /// project's data folder.
        /// </summary>
        private static string saved(string folder, string name) =>
            Path.Combine(Application.dataPath, "Resources/00. DataInfo/ObjectDatas", folder, name + ".bytes");

        /// <summary>
        /// Counts inactive components too, so objects that are hidden but not yet deleted are still
        /// counted.
        /// </summary>
        private int count<T>(Transform root) => root.GetComponentsInChildren<T>(true).Length;

#pragma warning disable SYSLIB0011
        private static T read<T>(string path)
        {
            using var file = File.OpenRead(path);
            // The deserialized graph is cast to T, so a file holding another type throws
            // InvalidCastException.
            return (T)new BinaryFormatter().Deserialize(file);
        }
#pragma warning restore SYSLIB0011

        [Fact]
        public void Edit_background_objects_load_and_save_to_bytes_files()
        {
            StartStage(1, 1);
            var edit = Game.EditBackground;
            // Loading layout 2_1 into the background gives 240 coins; passing true loads both
            // coins and traps into the edit roots instead.
            Do("click LoadItemObjects 2_1");
            Assert.Equal(240, count<DrPickObject>(Game.Background.transform));
            Do("click LoadItemObjects 2_1 true");
            Do("click LoadTrapObjects 2_1 true");
            Assert.Contains("edit background: coins 240 traps 32", Host.Screen());
            var firstCoin = edit.CoinRoot.GetChild(0).position;

            Do("click SaveItemObjects test_1");
            Do("click SaveTrapObjects test_1");
            // Saving empties the edit roots, so both counts drop to zero.
            Assert.Equal((0, 0), (count<DrPickObject>(edit.CoinRoot), count<DrTrapObject>(edit.TrapRoot)));
            var coins = read<List<DrPickObjectData>>(saved("CoinObjectDatas", "test_1"));
            Assert.Equal(240, coins.Count);
            // The last saved entry holds the first coin's position, so saving writes the coins in
            // reverse order of the children.
            Assert.Equal(new[] { firstCoin.x, firstCoin.y, firstCoin.z }, coins.Last().SpawnPosition);
            // Every saved coin is worth 10 points and respawns after 15 seconds, and 8 of the
            // saved traps are Trap04.
            Assert.All(coins, c => Assert.Equal((10, 15f), (c.BonusScore, c.RespawnTime)));
            var traps = read<List<DrTrapObjectData>>(saved("TrapObjectDatas", "test_1"));
            Assert.Equal(8, traps.Count(t => t.PrefabType == ePrefabType.Trap04));
            File.Delete(saved("CoinObjectDatas", "test_1"));
            File.Delete(saved("TrapObjectDatas", "test_1"));

            Output();
            // The empty name is expected to print the stageName IsNullOrEmpty message, and loading
            // 9_9 leaves the background with no traps.
            Game.SaveItemObjects("");
            Game.LoadTrapObjects("9_9");
            Assert.Contains("stageName IsNullOrEmpty", Output());
            Assert.Equal(0, count<DrTrapObject>(Game.Background.transform));
        }

        [Fact]
        public void Shuffles_move_coins_between_lanes_and_renew_traps_in_place()
        {
            StartStage(1, 1);
            var coins = Game.Background.GetComponentsInChildren<DrPickObject>().Select(c => c.transform).ToList();
            // Positions along the track are taken relative to the moving background and rounded to
            // 3 decimals, so background motion does not change them.
            System.Func<List<double>> along = () => coins.Select(c => System.Math.Round(c.position.x - Game.Background.transform.position.x, 3)).ToList();
            var before = along();
            Do("click ShuffleItemObjects");
            Assert.Equal(before, along());
            // After the item shuffle, coins keep their places along the track and sit only in the
            // lanes -1.59, 0.41 and 2.41.
            var lanes = coins.Select(c => System.Math.Round(c.position.z, 2)).Distinct().OrderBy(z => z);
            Assert.Equal(new[] { -1.59, 0.41, 2.41 }, lanes);

            var root = Game.Background.GetComponent<MoreMountains.InfiniteRunnerEngine.Parallax>().TrapRoot;
            var places = root.GetComponentsInChildren<DrTrapObject>().Select(t => t.transform.localPosition).ToList();
            Do("click ShuffleTrapObjects");
            var after = root.GetComponentsInChildren<DrTrapObject>();
            // The trap shuffle keeps the count and reuses only the former local positions, but
            // produces no Trap04.
            Assert.Equal(places.Count, after.Length);
            Assert.All(after, t => Assert.Contains(t.transform.localPosition, places));
            Assert.DoesNotContain(after, t => t.PrefabType == ePrefabType.Trap04);

            Do("click DeleteAllItemObjects");
            Do("click DeleteAllTrapObjects");
            Assert.Equal((0, 0), (count<DrPickObject>(Game.Background.transform), count<DrTrapObject>(Game.Background.transform)));
        }
    }
}
