/*
 * Exercises ScoreTracker with its first path inside a folder that is never created, so every write
 * lands in the local file. Submissions return 0 when a record is kept and -1 when it is turned
 * away. Each name keeps only its best score, and each level is clipped to the size given. A new
 * tracker reads the same file back. The second test starts from a malformed file and checks that
 * it is renamed with a trailing 0 before new scores are stored.
 */
using System.IO;
using System.Linq;
using Ixrero;
using Xunit;

namespace Tests.Ixrero
{
    public class ScoreTrackerTests
    {
        [Fact]
        public void SubmitsToTheLocalFileKeepingEachNamesBestClipped()
        {
            string folder = TestEnvironment.NewFolder();
            string local = Path.Combine(folder, "HighScore.xml");
            // The last argument, 2, is the number of records kept per level, so once ann's 10 and
            // bob's 20 are in, cid's lower 1 is refused.
            var tracker = new ScoreTracker<BasicScoreRecord>(Path.Combine(folder, "no-server", "HighScore.xml"), local, 2);

            Assert.Equal(0, tracker.SubmitScore(new BasicScoreRecord("ann", 10, "level1")));
            Assert.Equal(0, tracker.SubmitScore(new BasicScoreRecord("bob", 20, "level1")));
            // ann already holds 10 in level1, so her lower 5 is rejected rather than stored as a
            // second entry.
            Assert.Equal(-1, tracker.SubmitScore(new BasicScoreRecord("ann", 5, "level1")));
            Assert.Equal(-1, tracker.SubmitScore(new BasicScoreRecord("cid", 1, "level1")));
            Assert.Equal(0, tracker.SubmitScore(new BasicScoreRecord("dan", 3, "level2")));
            Assert.True(File.Exists(local));

            var again = new ScoreTracker<BasicScoreRecord>(Path.Combine(folder, "no-server", "HighScore.xml"), local, 2);
            // Passing true lists the best first, so bob's 20 comes ahead of ann's 10.
            Assert.Equal(new[] { "bob", "ann" }, again.GetScores(true, "level1").Select(r => r.Name).ToArray());
            Assert.Equal(3, again.GetScores(false, "level2")[0].Score);
            // A level with no submissions yields null, not an empty list.
            Assert.Null(again.GetScores(false, "level3"));
            // a tracker not yet refreshed reads the file first
            var unread = new ScoreTracker<BasicScoreRecord>(Path.Combine(folder, "no-server", "HighScore.xml"), local, 2);
            Assert.Equal(2, unread.GetScores(false, "level1").Count);
        }

        [Fact]
        public void AnUnreadableFileIsMovedAside()
        {
            string folder = TestEnvironment.NewFolder();
            string local = Path.Combine(folder, "HighScore.xml");
            File.WriteAllText(local, "<not a score file");
            var tracker = new ScoreTracker<BasicScoreRecord>(Path.Combine(folder, "none.xml"), local, 5);

            Assert.Null(tracker.GetScores(true, "level1"));
            // The malformed text survives under the local path with 0 appended.
            Assert.Equal("<not a score file", File.ReadAllText(local + "0"));
            Assert.Equal(0, tracker.SubmitScore(new BasicScoreRecord("ann", 10, "level1")));
            Assert.Single(tracker.GetScores(true, "level1"));
        }
    }
}
