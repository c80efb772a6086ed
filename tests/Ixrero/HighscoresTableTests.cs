/*
 * Tests HighscoresTable, which keeps two lists for each table key: a local list of this console's
 * scores and a global list that also takes scores from elsewhere. Each list is clipped to its size
 * and holds at most one score per player. The tests check ordering, ties, the combined view and
 * the change event. They also follow the sharing path, where Transmit writes a packet that another
 * table's Recieve reads into its global scores. Scores for a map that is not loaded go to that
 * map's stored table on disk.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrero;
using Xunit;

namespace Tests.Ixrero
{
    public class HighscoresTableTests
    {
        private static string[] Names(IEnumerable<BasicHighscore> scores)
        {
            // Flattens scores to "name:score", so whole lists compare in order.
            return scores.Select(s => s.Name + ":" + s.Score).ToArray();
        }

        [Fact]
        public void KeepsOneBestScorePerPlayerPerTableClippedAndRaisesChanged()
        {
            // With these sizes the local list keeps two entries and the global list three.
            var table = new HighscoresTable<string, BasicHighscore>(3, 2);
            int changes = 0;
            table.HighscoresChanged += (s, e) => ++changes;

            table.AddHighscore("level1", "ann", new BasicHighscore(10));
            table.AddHighscore("level1", "bob", new BasicHighscore(20));
            // This is lower than ann's 10, so it is ignored and raises no change.
            table.AddHighscore("level1", "ann", new BasicHighscore(5));
            table.AddHighscore("level1", "ann", new BasicHighscore(30));
            // Too low for the two-entry local list, but kept in the global list.
            table.AddHighscore("level1", "cid", new BasicHighscore(1));
            table.AddHighscore("level2", "dan", new BasicHighscore(7));

            Assert.Equal(new[] { "ann:30", "bob:20" }, Names(table.GetLocalHighscores("level1")));
            Assert.Equal(new[] { "ann:30", "bob:20", "cid:1" }, Names(table.GetGlobalHighscores("level1")));
            Assert.Equal(2, table.GetLocalHighscoresCount("level1"));
            Assert.Equal(3, table.GetGlobalHighscoresCount("level1"));
            Assert.Equal(new[] { "dan:7" }, Names(table.GetCombinedHighscores("level2")));
            Assert.Empty(table.GetLocalHighscores("level3"));
            // Six adds, minus ann's ignored 5, give five changes.
            Assert.Equal(5, changes);
        }

        [Fact]
        public void EqualScoresKeepTheOlderFirstAndCombinedDropsOnlySameSideRepeats()
        {
            var table = new HighscoresTable<string, BasicHighscore>(10, 10);
            table.AddHighscore("t", "first", new BasicHighscore(10));
            // The pause makes the second score strictly later, so the tie is ordered by age.
            System.Threading.Thread.Sleep(20);
            table.AddHighscore("t", "second", new BasicHighscore(10));
            // Debug_AddGlobalHighscore fills only the global list, as scores from other consoles
            // would.
            table.Debug_AddGlobalHighscore("t", "remote", new BasicHighscore(15));
            table.Debug_AddGlobalHighscore("t", "first", new BasicHighscore(12));

            Assert.Equal(new[] { "first:10", "second:10" }, Names(table.GetLocalHighscores("t")));
            // a local score stands beside the same player's better global one; the local copy in the global table goes
            Assert.Equal(new[] { "remote:15", "first:12", "first:10", "second:10" }, Names(table.GetCombinedHighscores("t")));
            Assert.Equal(4, table.GetCombinedHighscoresCount("t"));
        }

        [Fact]
        public void ATableSharedByAnotherConsoleArrivesInTheGlobalScores()
        {
            Assert.NotNull(TestEnvironment.Game);
            // Both tables use the same id array, built from hash codes in this process, so the ids
            // they share match.
            int[] levels = { "Level01".GetHashCode(), "Level02".GetHashCode() };
            var sender = new HighscoresTable<string, global::Thrust.Source.ThrustsHighscore>(10, 10);
            var receiver = new HighscoresTable<string, global::Thrust.Source.ThrustsHighscore>(10, 10);
            foreach (var table in new[] { sender, receiver })
            {
                // Both tables register the same container name and load Level02 before anything is
                // sent.
                table.RegisterContainerStart("SharedTest");
                table.RegisterList(ref levels, 2);
                Assert.True(table.Load("Level02", false));
            }
            sender.AddHighscore("Level02", "Far", new global::Thrust.Source.ThrustsHighscore(7));
            bool recieved = false;
            // The event argument tells the handler whether the change came from received scores.
            receiver.HighscoresChanged += (s, e) => recieved = e.RecievedNewScores;

            var packet = new System.IO.MemoryStream();
            sender.Transmit(new System.IO.BinaryWriter(packet));
            packet.Position = 0;
            receiver.Recieve(new System.IO.BinaryReader(packet));

            Assert.True(recieved);
            Assert.Equal("Far", receiver.GetGlobalHighscores("Level02").Single().Name);
            // A received score lands only in the global list and is not marked local.
            Assert.False(receiver.GetGlobalHighscores("Level02").Single().IsLocal);
            Assert.Empty(receiver.GetLocalHighscores("Level02"));
        }

        /// <summary>
        /// Builds a table set up for sharing, with its own container name and the level id list
        /// passed to RegisterList along with count.
        /// </summary>
        private static HighscoresTable<string, global::Thrust.Source.ThrustsHighscore> SharingConsole(string name, int[] levels, int count)
        {
            var table = new HighscoresTable<string, global::Thrust.Source.ThrustsHighscore>(10, 10);
            table.RegisterContainerStart(name);
            table.RegisterList(ref levels, count);
            return table;
        }

        /// <summary>
        /// Writes one Transmit into a stream and rewinds it, ready for Recieve.
        /// </summary>
        private static System.IO.MemoryStream Packet(HighscoresTable<string, global::Thrust.Source.ThrustsHighscore> sender)
        {
            var packet = new System.IO.MemoryStream();
            sender.Transmit(new System.IO.BinaryWriter(packet));
            packet.Position = 0;
            return packet;
        }

        [Fact]
        public void SharedTablesForAMapNotPlayedAddUpOnDiskAndEachCycleSendsTheStoredScores()
        {
            Assert.NotNull(TestEnvironment.Game);
            int[] levels = { "Level01".GetHashCode(), "Level02".GetHashCode() };
            var packets = new List<System.IO.MemoryStream>();
            foreach (string name in new[] { "Far", "Near" })
            {
                // a console with one map shared, none played: every packet is that map's stored table
                var sender = SharingConsole("Sender" + name, levels, 1);
                Assert.True(sender.Load("Level01", false));
                sender.AddHighscore("Level01", name, new global::Thrust.Source.ThrustsHighscore(7));
                // Saved and then unloaded, so the sender has no map in memory and every packet
                // must come from the stored table.
                sender.Save("Level01", false);
                sender.Unload();
                // The first packet is thrown away; keeping the second shows that a later cycle
                // still sends the stored scores.
                Packet(sender);
                packets.Add(Packet(sender));
            }

            var receiver = SharingConsole("Receiver", levels, 2);
            Assert.True(receiver.Load("Level01", false));
            receiver.AddHighscore("Level01", "Own", new global::Thrust.Source.ThrustsHighscore(5));
            receiver.Save("Level01", false);
            // Loading Level02 leaves Level01 out of memory, so the received Level01 scores must be
            // added to its saved table.
            Assert.True(receiver.Load("Level02", false));
            receiver.Recieve(new System.IO.BinaryReader(packets[0]));
            receiver.Recieve(new System.IO.BinaryReader(packets[1]));

            Assert.True(receiver.Load("Level01", false));
            // Far and Near both scored 7, so the names are sorted instead of relying on score
            // order.
            Assert.Equal(new[] { "Far", "Near", "Own" }, receiver.GetGlobalHighscores("Level01").Select(s => s.Name).OrderBy(n => n));
            // Received scores join only the global list; the local list keeps just the receiver's
            // own score.
            Assert.Equal("Own", receiver.GetLocalHighscores("Level01").Single().Name);
        }
    }
}
