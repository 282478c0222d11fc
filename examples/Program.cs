/*
 * Builds two order lines that share Id 7, hands both to a ChangeTracking keyed on Id and Line, and
 * changes their quantities. It then prints every recorded change and the change count.
 */
using System;
using System.ComponentModel;
using TrackChanges;

namespace Example
{
    public class OrderLine : INotifyPropertyChanged
    {
        #region private vars
        private int _qty;
        #endregion private vars

        public event PropertyChangedEventHandler PropertyChanged;

        #region properties
        /// <summary>
        /// Id and Line raise no event, so setting them in the initializers is never recorded and
        /// they only serve as key values.
        /// </summary>
        public int Id { get; set; }
        public int Line { get; set; }

        public int Qty
        {
            get { return _qty; }
            set
            {
                _qty = value;
                // The event is raised after the field is stored, so a subscriber that reads Qty
                // sees the new value.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Qty)));
            }
        }
        #endregion
    }

    public static class Program
    {
        public static void Main()
        {
            var lines = new[] { new OrderLine { Id = 7, Line = 1 }, new OrderLine { Id = 7, Line = 2 } };
            var tracking = new ChangeTracking("OrderLines", new[] { "Id", "Line" }, lines);

            lines[0].Qty = 3;
            lines[1].Qty = 4;
            lines[1].Qty = 5;

            foreach (var change in tracking.TableChanges)
                Console.WriteLine(change.Key + " = " + change.Value);
            Console.WriteLine("ChangeCount: " + tracking.ChangeCount);
        }
    }
}
