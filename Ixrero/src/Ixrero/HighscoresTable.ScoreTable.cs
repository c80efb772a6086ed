/*
 * Merges incoming records into a score table kept two ways: sortedScores, a linked list ordered
 * best first, and playersHighestScore, a map from a player's name to that player's node in the
 * list. Because of the map, a name appears at most once. After each insert the list is cut back to
 * maxLength, and the names of the records dropped from its end are removed from the map as well.
 * Locking on the table object keeps merges from running at the same time.
 */
using System;
using System.Collections.Generic;

namespace Ixrero
{
    public partial class HighscoresTable<TTableId, TRecordData>
    {
        private partial class ScoreTable
        {
            /// <summary>
            /// Adds the records, best first, one per player (that player's better one),
            /// no more than the maximum. Returns whether the table changed.
            /// </summary>
            public bool AddHighscores(IEnumerable<TRecordData> records)
            {
                lock (this)
                {
                    bool changed = false;

                    foreach (TRecordData record in records)
                    {
                        LinkedListNode<TRecordData> previous;
                        if (playersHighestScore.TryGetValue(record.Name, out previous))
                        {
                            // A record that is no better than the one kept for that player is
                            // skipped, and that includes a tie (CompareTo returns 0).
                            if (record.CompareTo(previous.Value) <= 0)
                                continue;

                            sortedScores.Remove(previous);
                            playersHighestScore.Remove(record.Name);
                            changed = true;
                        }

                        // CompareTo greater is better, so the best stay first
                        LinkedListNode<TRecordData> node = sortedScores.First;
                        // Walking past every entry that is at least as good puts a new record
                        // after its equals: for 90, 80, 80, 70 a new 80 goes just before 70.
                        while (node != null && node.Value.CompareTo(record) >= 0)
                            node = node.Next;

                        LinkedListNode<TRecordData> added = (node == null) ? sortedScores.AddLast(record) : sortedScores.AddBefore(node, record);
                        playersHighestScore[record.Name] = added;

                        // The worst records come off the end, and this can remove the record that
                        // was just added.
                        while (sortedScores.Count > maxLength)
                        {
                            playersHighestScore.Remove(sortedScores.Last.Value.Name);
                            sortedScores.RemoveLast();
                        }

                        // added.List is null when the new record was itself cut off, and then the
                        // table has changed only if the player's older record was removed above.
                        if (added.List != null)
                            changed = true;
                    }

                    return changed;
                }
            }
        }
    }
}
