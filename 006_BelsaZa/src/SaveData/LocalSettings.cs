/*
 * Per-device settings entity whose toggles all default to on. Every datum is created with the
 * Private option when it is first read.
 */
using System.Collections.Generic;
using Taldavex.Data;

namespace SaveData
{
	public class LocalSettings : DataEntity
	{
		public LocalSettings(string entityId, IDictionary<string, object> json = null) : base(entityId, json) { }

		public Datum<bool> MusicOn {
			get {
				return GetOrCreateCachedDatum(1, "MusicOn", () => true, Private);
			}
		}

		public Datum<bool> SoundOn {
			get {
				return GetOrCreateCachedDatum(1, "SoundOn", () => true, Private);
			}
		}

		public Datum<bool> NotificationsOn {
			get {
				return GetOrCreateCachedDatum(1, "NotificationsOn", () => true, Private);
			}
		}

		public Datum<bool> UpdatesAndOffersOn {
			get {
				return GetOrCreateCachedDatum (1, "UpdatesAndOffersOn", () => true, Private);
			}
		}

		public Datum<bool> DownloadOn {
			get {
				return GetOrCreateCachedDatum(1, "DownloadOn", () => true, Private);
			}
		}
		
		public Datum<string> LastSwrveID {
			get {
				// The default comes from the current user's LongSwrveID at the moment the datum is
				// first created.
				return GetOrCreateCachedDatum(1, "LastSwrveID", () => TaldavexSingleton.Context.CurrentUser.Get().LongSwrveID.Get(), Private);
			}
		}

		public Datum<string> CurrentUserId {
            get {
                // Falls back to the system unique id when there is no context. The chosen device
                // id serves only as the default value of the cached datum.
                string deviceID = TaldavexSingleton.Context != null ? TaldavexSingleton.Context.DeviceIdentifier : SystemInfoHelperBinding.UniqueID;
                return GetOrCreateCachedDatum(1, "CurrentUserId", () => deviceID, Private);
            }
        }
    }
}
