/*
 * Describes one asset bundle by name, byte size, version and resource type. It is built either
 * empty or from the JSON manifest that maps each bundle name to its description.
 */
using System.Collections.Generic;

using CoreEngine.BundleManager;

namespace CoreEngine.BundleManager
{
	public class BundleData
	{
		internal BundleData(string name)
		{
			Name = name;
			Size = 0;
			ResourceType = "Undefined";
		}

		protected internal string Name { get; protected set; }
		protected BundleData(string name, IDictionary<string, object> descr)
		{
			Name = name;

			Size = descr.Val("size", 0L);
			Version = new BundleVersion(descr.Val<IDictionary<string, object>>("version"));
			ResourceType = descr.Val("resourceType", "Undefined");
		}
	#region Public Interface

		internal virtual long Size { get; set; }

		internal virtual BundleVersion Version { get; set; }

		internal string ResourceType { get; set; }

		/// <summary>
		/// Each top-level value must itself be an object; a missing size, version or resourceType
		/// gives 0, version 0.0.0 or "Undefined".
		/// </summary>
		internal static IDictionary<string, BundleData> LoadFromContent(string content)
		{
			var descr = content.FromJSON<IDictionary<string, object>>();
			var result = new Dictionary<string, BundleData>( descr.Count );

			foreach (var data in descr)
			{
				var cast = (IDictionary<string, object>) data.Value;
				var bundle = new BundleData(data.Key, cast);

				result[ bundle.Name ] = bundle;
			}

			return result;
		}

	#endregion
	}
}
