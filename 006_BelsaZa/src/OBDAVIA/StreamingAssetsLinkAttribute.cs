namespace OBDAVIA
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Link identifying the object to be a StreamingAssets type. The Label Notifies that this field holds a path to the file.
	/// You must therefore manually load the object via the fieldInfo.
	/// </summary>
	public class StreamingAssetsLinkAttribute : PropertyAttribute
	{
		/// <summary>
		/// Both values are fixed when the attribute is constructed; the private setters mean a
		/// drawer can only read them.
		/// </summary>
		public StreamingAssetsLinkAttribute(Type a_type, string a_label)
		{
			LinkType = a_type;
			Label = a_label;
		}

		public Type LinkType { get; private set; }
		public string Label { get; private set; }
	}
}
