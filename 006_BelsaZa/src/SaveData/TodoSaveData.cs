/*
 * Save component with a single long StartTime that reads as 0 until it is set.
 */
using System.Collections.Generic;
using Taldavex.Data;

namespace SaveData
{
	public class TodoSaveData : DataComponent
	{
		public TodoSaveData(IDictionary<string, object> json = null) : base(json) { }
		
		public Datum<long> StartTime {
			get {
				return GetOrCreateCachedDatum(1, "StartTime", () => 0L);
			}
		}
	}
}
