/*
 * Three-part bundle version whose parts are each kept to one byte, so it packs into a single
 * integer used as the cache version number. It can be read from or written to the maj/min/rev JSON
 * form, bumped, and compared at a chosen precision.
 */
namespace CoreEngine.BundleManager
{
	using System;
	using System.Collections.Generic;
	
	public struct BundleVersion : IComparable<BundleVersion>
	{
		public static readonly BundleVersion Zero = new BundleVersion();

		public int Major;
		public int Minor;
		public int Patch;

		public BundleVersion(int major = 0, int minor = 0, int patch = 0)
		{
			// Masking wraps values past 255, so NextMajor from major 255 gives 0.
			Major = major & 0xFF;
			Minor = minor & 0xFF;
			Patch = patch & 0xFF;
		}

		public BundleVersion( IDictionary<string, object> descr )
			: this()
		{
			// A null description leaves 0.0.0.
			if (descr == null)
			{
				return;
			}

			Major = (int)descr.Val("maj", 0L) & 0xFF;
			Minor = (int)descr.Val("min", 0L) & 0xFF;
			Patch = (int)descr.Val("rev", 0L) & 0xFF;
		}

		internal int Identifier
		{
			// For 1.2.3: 65536 + 512 + 3 = 66051; FromIdentifier reverses this.
			get { return Major << 16 | Minor << 8 | Patch; }
		}

		public BundleVersion NextMajor
		{
			get { return new BundleVersion(Major + 1, 0, 0); }
		}

		public BundleVersion NextMinor
		{
			get { return new BundleVersion(Major, Minor + 1, 0); }
		}

		public BundleVersion NextPatch
		{
			get { return new BundleVersion(Major, Minor, Patch + 1); }
		}

		public enum Precision
		{
			Patch,
			Minor,
			Major
		}

		public static BundleVersion FromIdentifier( int id )
		{
			return new BundleVersion( (id >> 16) & 0xFF, (id >> 8) & 0xFF, id & 0xFF );
		}

		public IDictionary<string, int> Describe()
		{
			return new Dictionary<string, int>
				{
					{"maj", Major},
					{"min", Minor},
					{"rev", Patch}
				};
		}

		public BundleVersion Next(Precision precision)
		{
			switch (precision)
			{
				case Precision.Patch:
					return NextPatch;
				case Precision.Minor:
					return NextMinor;
				default:
					return NextMajor;
			}
		}

		public int CompareTo( BundleVersion other )
		{
			return CompareTo( other, Precision.Patch );
		}

		/// <summary>
		/// Major precision compares only Major, and Minor compares Major then Minor: 1.2.3 against
		/// 1.2.9 gives 0 at Minor and a negative value at Patch.
		/// </summary>
		public int CompareTo( BundleVersion other, Precision precision )
		{
			int cmp = Major.CompareTo( other.Major );
			if ( cmp != 0 || precision >= Precision.Major )
			{
				return cmp;
			}
			cmp = Minor.CompareTo( other.Minor );
			if ( cmp != 0 || precision >= Precision.Minor )
			{
				return cmp;
			}
			return Patch.CompareTo( other.Patch );
		}

		public override string ToString()
		{
			return string.Format( "{0}.{1}.{2}", Major, Minor, Patch );
		}
	}
}
