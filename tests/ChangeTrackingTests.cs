/*
 * Tests ChangeTracking against Record, whose Id and Line act as key columns. Each test attaches a
 * tracker to one record or an array, raises property changes and checks TableChanges. The tests
 * expect each entry to be keyed by the index values and the property name joined by the delimiter,
 * and to hold the latest value as a string. They also cover clearing, pausing, a custom delimiter,
 * null or unknown names, and an item that cannot raise change events.
 */
using System;
using System.ComponentModel;
using Xunit;

namespace TrackChanges.Tests
{
    public class Record : INotifyPropertyChanged
    {
        #region private vars
        private int _qty;
        private string _note;
        #endregion private vars

        public event PropertyChangedEventHandler PropertyChanged;

        #region properties
        public int Id { get; set; }
        public int Line { get; set; }

        public int Qty
        {
            get { return _qty; }
            set { _qty = value; Raise(nameof(Qty)); }
        }

        public string Note
        {
            get { return _note; }
            set { _note = value; Raise(nameof(Note)); }
        }
        #endregion

        /// <summary>
        /// Public so tests can raise any name, including null and names with no matching property.
        /// </summary>
        public void Raise(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class ChangeTrackingTests
    {
        private static readonly string[] Indexes = { "Id", "Line" };

        [Fact]
        public void TracksCollectionKeepingLatestValuePerField()
        {
            var first = new Record { Id = 7, Line = 2 };
            var second = new Record { Id = 8, Line = 1 };
            var tracking = new ChangeTracking("Orders", Indexes, new[] { first, second });

            first.Qty = 3;
            first.Qty = 5;
            second.Note = "rush";

            // Qty changes twice and Note once, yet only two entries remain because 5 replaces 3.
            Assert.Equal(2, tracking.ChangeCount);
            Assert.Equal("5", tracking.TableChanges["7|2|Qty"]);
            Assert.Equal("rush", tracking.TableChanges["8|1|Note"]);
        }

        [Fact]
        public void TracksOneRecord()
        {
            var record = new Record { Id = 1, Line = 4 };
            var tracking = new ChangeTracking("Orders", Indexes, record);

            record.Qty = 9;

            Assert.Equal("9", tracking.TableChanges["1|4|Qty"]);
        }

        [Fact]
        public void RecordsEditsAfterClearChanges()
        {
            var record = new Record { Id = 1, Line = 1 };
            var tracking = new ChangeTracking("Orders", Indexes, record);
            record.Qty = 1;

            // Clearing empties the entries but keeps the subscription, so the later edit is still
            // recorded.
            tracking.ClearChanges();
            Assert.Empty(tracking.TableChanges);

            record.Note = "late";
            Assert.Equal("late", tracking.TableChanges["1|1|Note"]);
        }

        [Fact]
        public void StopTrackingPausesRecording()
        {
            var record = new Record { Id = 1, Line = 1 };
            var tracking = new ChangeTracking("Orders", Indexes, record);

            // While the flag is set, edits are dropped rather than queued, so only the value 2
            // appears after resuming.
            tracking.StopTracking = true;
            record.Qty = 1;
            Assert.Equal(0, tracking.ChangeCount);

            tracking.StopTracking = false;
            record.Qty = 2;
            Assert.Equal("2", tracking.TableChanges["1|1|Qty"]);
        }

        [Fact]
        public void KeysUseTheDelimiterSet()
        {
            var record = new Record { Id = 3, Line = 6 };
            var tracking = new ChangeTracking("Orders", Indexes, record);
            // The delimiter is changed after construction and before the edit, so keys use
            // whatever delimiter is set when a change arrives.
            tracking.Delimiter = ';';

            record.Qty = 4;

            Assert.Equal("4", tracking.TableChanges["3;6;Qty"]);
        }

        [Fact]
        public void IgnoresNullNamesAndRecordsMissingValuesAsEmpty()
        {
            var record = new Record { Id = 2, Line = 2 };
            var tracking = new ChangeTracking("Orders", Indexes, record);

            // A null property name is expected to be ignored, so ChangeCount stays 0.
            record.Raise(null);
            Assert.Equal(0, tracking.ChangeCount);

            record.Note = null;
            // No property is named "Missing", and like the null Note its value is expected to be
            // stored as an empty string.
            record.Raise("Missing");
            Assert.Equal("", tracking.TableChanges["2|2|Note"]);
            Assert.Equal("", tracking.TableChanges["2|2|Missing"]);
        }

        [Fact]
        public void CollectionWithUntrackableItemThrows()
        {
            // The plain string does not implement INotifyPropertyChanged, and the constructor is
            // expected to fail on it.
            Assert.Throws<InvalidCastException>(
                () => new ChangeTracking("Orders", Indexes, new object[] { new Record(), "plain" }));
        }
    }
}
