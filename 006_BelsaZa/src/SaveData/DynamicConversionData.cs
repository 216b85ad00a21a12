/*
 * Save-data component holding a user's dynamic conversion deal state. Each value is a cached datum
 * created on first access under a string key. Each datum has a DatumOption, either SaveToServer or
 * SaveToStreaming, and a factory that supplies the value when the key is absent. The conversion
 * path is stored privately as a list of objects, and two public methods convert it to and from a
 * list of dictionaries.
 */
using System;
using System.Collections.Generic;
using Taldavex.Collections;
using Taldavex.Data;

namespace SaveData
{
    public class DynamicConversionData : DataComponent
    {
        public DynamicConversionData( IDictionary<string, object> json = null ) : base( json ) { }

        public Datum<bool> CurrentDealSeen
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToServer, "CurrentDealSeen", () => false); }
        }

        public Datum<bool> DealBought
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "DealBought", () => false); }
        }

        /// <summary>
        /// Builds a new list on each call by casting every element to a dictionary. An element of
        /// any other type throws InvalidCastException. An unset path comes from the default
        /// factory, so the result is empty.
        /// </summary>
        public IList<IDictionary<string,object>> GetDynamicConversionPath()
        {
            IList<object> localListObject = DynamicConversionPath.Get();
            IList<IDictionary<string,object>> res = new List<IDictionary<string, object>>(localListObject.Count);
            for (int i = 0 ; i < localListObject.Count ; i++)
                res.Add((IDictionary<string,object>)localListObject[i]);
            return res;
        }

        public void SetDynamicConversionPath(IList<IDictionary<string, object>> dump)
        {
            // Copies the entries into a new object list, which matches the element type the datum
            // holds. Adding or removing entries in dump afterwards does not change the list passed
            // to Set.
            IList<object> localListObject = new List<object>(dump.Count);
            for (int i = 0; i < dump.Count; i++)
                localListObject.Add(dump[i]);
            DynamicConversionPath.Set(localListObject);
        }

        /// <summary>
        /// This is private, so outside code reaches the path only through the typed methods above.
        /// Like CurrentDealSeen, it uses SaveToServer, while the other values here use
        /// SaveToStreaming.
        /// </summary>
        Datum<IList<object>> DynamicConversionPath
        {
            get {
                return GetOrCreateCachedDatum<IList<object>>(DatumOption.SaveToServer, "DynamicConversionPath", () => new List<object>());
            }
        }

        public Datum<bool> DynamicConversionSystemStarted
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "DynamicConversionSystemStarted", () => false); }
        }

        public Datum<int> LastUsedDCSVersion
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "LastUsedDCSVersion", () => 0); }
        }

        public Datum<int> HighestWarpDone
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "HighestWarpDone", () => 0); }
        }

        public Datum<float> TotalSpentInLastWarp
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "TotalSpentInLastWarp", () => 0f); }
        }
    }
}
