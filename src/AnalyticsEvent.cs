/*
 * Holds one analytics event as a string-keyed property bag that trackers read and serialize. Typed
 * AddParam overloads turn numbers and bools into culture-invariant strings, so every tracker sees
 * the same text whatever the device locale. Name and Category read back two reserved keys that the
 * event factory sets.
 */
using System.Collections.Generic;
using System.Globalization;

public class AnalyticsEvent {

    /// <summary>
    /// Returns whatever was stored under "Event_name", or "undefined" if the key was never added.
    /// </summary>
    public object Name {
        get {
            object result;
            if (Properties.TryGetValue("Event_name", out result)) {
                return result;
            }
            return "undefined";
        }
    }

    public object Category {
        get {
            object result;
            if (Properties.TryGetValue("Event_category", out result)) {
                return result;
            }
            return "undefined";
        }
    }

    public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate key, so each key can be added only
    /// once per event.
    /// </summary>
    public void AddParam(string key, object value) {
        Properties.Add(key, value);
    }

    public void AddParam(string key, string value) {
        Properties.Add(key, value);
    }

    /// <summary>
    /// Integers are stored as strings, for example 42 becomes "42".
    /// </summary>
    public void AddParam(string key, int value) {
        Properties.Add(key, value.ToString());
    }

    public void AddParam(string key, long value) {
        Properties.Add(key, value.ToString());
    }

    /// <summary>
    /// The bool is lowercased, so true is stored as "true" rather than "True".
    /// </summary>
    public void AddParam(string key, bool value) {
        Properties.Add(key, value.ToString().ToLower(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The invariant culture keeps a dot as the decimal separator, so 1.5 becomes "1.5" even on a
    /// device whose locale would write "1,5".
    /// </summary>
    public void AddParam(string key, float value) {
        Properties.Add(key, value.ToString(CultureInfo.InvariantCulture));
    }
}
