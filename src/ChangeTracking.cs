/*
 * Records property edits on objects that raise PropertyChanged, keyed by the values of chosen
 * index properties plus the changed property's name. Each constructor subscribes Notifychanges to
 * one object or to every item of a collection. Each notification reads the new value by reflection
 * and stores its string form, overwriting any earlier entry for the same key. StopTracking
 * suspends recording, and ClearChanges empties the map without unsubscribing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace TrackChanges
{
    public class ChangeTracking
    {
        #region private vars
        private bool _stopTracking = false;
        private char _delimiter = '|';
        private string[] _indexes;
        private string _tableName;
        Dictionary<string, string> _tableChanges;
        #endregion private vars

        #region properties
        public int ChangeCount
        {
            get { return _tableChanges.Count; }
        }

        /// <summary>
        /// Separator written after each index value when building keys in Notifychanges.
        /// </summary>
        public char Delimiter
        {
            get
            {
                return _delimiter;
            }
            set
            {
                _delimiter = value;
            }
        }

        public Dictionary<string, string> TableChanges
        {
            get
            {
                return _tableChanges;
            }
            set
            {
                _tableChanges = value;
            }
        }

        public bool StopTracking
        {
            get
            {
                return _stopTracking;
            }
            set
            {
                _stopTracking = value;
            }
        }

        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
            }
        }
        #endregion
        #region constructor
        public ChangeTracking(string tableName, string[] indexes, IEnumerable dataCollection)
        {
            _tableName = tableName;
            _indexes = indexes;
            _tableChanges = new Dictionary<string, string>();

            // Every item is cast to INotifyPropertyChanged, so an item not implementing it throws
            // InvalidCastException here.
            foreach (var dataItem in dataCollection)
            {
                ((INotifyPropertyChanged)dataItem).PropertyChanged += Notifychanges;
            }
        }

        public ChangeTracking(string tableName, string[] indexes, INotifyPropertyChanged inpobject)
        {
            _tableName = tableName;
            _indexes = indexes;
            _tableChanges = new Dictionary<string, string>();
            inpobject.PropertyChanged += Notifychanges;
        }
        #endregion constructor

        #region public methods
        public void ClearChanges()
        {
            _tableChanges.Clear();
        }
        #endregion public methods

        #region event handlers
        public void Notifychanges(object sender, PropertyChangedEventArgs e)
        {
            // Notifications with a null property name are ignored, as is everything while
            // StopTracking is true.
            if (e.PropertyName != null && !_stopTracking)
            {
                string key = "";
                PropertyInfo info = sender.GetType().GetProperty(e.PropertyName);
                string value = "";
                try
                {
                    // A null property value, or a property name not found on the sender, gives a
                    // NullReferenceException that is caught and stored as an empty string.
                    value = info.GetValue(sender, null).ToString();
                }
                catch (NullReferenceException)
                {
                    value = "";
                }
                // With indexes {"Id","Code"}, Id = 5, Code = "A" and property "Name", the key
                // becomes "5|A|Name"; a null index value is not caught here.
                foreach (var indx in _indexes)
                {
                    key +=
                    sender.GetType().GetProperty(indx).GetValue(sender, null).ToString() + _delimiter;
                }
                key = key + e.PropertyName;

                // Repeated edits to the same property of the same row keep only the latest value.
                if (_tableChanges.ContainsKey(key))
                    _tableChanges[key] = value;
                else _tableChanges.Add(key, value);
            }
        }
        #endregion event handlers
    }
}
