/*
 * Extension methods on the context that save and load files at paths resolved by GetAbsolutePath.
 * A save writes new content to a ".temp" file, swaps it in with File.Replace keeping the old file
 * as ".bak", and then removes that backup; a null payload deletes the file and its backup instead.
 * Loads try the main file and then the ".bak" file, so a read or parse failure on the first falls
 * through to the second. Encrypted variants wrap the text in CryptoUtil AES calls salted with the
 * ASCII bytes of DeviceIdentifier, and each Async variant runs the synchronous call on the thread
 * pool and settles a Deferred.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Taldavex.Functional;
using Taldavex.Promise;
using MiniJSON;

namespace Taldavex
{
	public static class FileUtil
	{
		public static void Save (this Taldavex.IContext ctx, string data, string relativePath)
		{
			var path = ctx.GetAbsolutePath (relativePath);
			var bakPath = path + ".bak";
			// The new content goes to ".temp" and is swapped in; the previous file goes to ".bak",
			// which Load reads as its fallback, so the suffixes must stay as they are.
			var tempPath = path + ".temp";

			// A temp file left by an earlier save is cleared first so the new write starts from
			// nothing.
			if (File.Exists (tempPath)) {
				File.Delete (tempPath);
			}

			// Null data means remove: both the file and its backup are deleted and nothing is
			// written.
			if (data == null) {
				if (File.Exists (bakPath)) {
					File.Delete (bakPath);
				}

				if (File.Exists (path)) {
					File.Delete (path);
				}

				return;
			}

			// A first save writes straight to the target, since File.Replace needs an existing
			// destination file.
			if (!File.Exists (path)) {
				File.WriteAllText (path, data);
				return;
			}

			File.WriteAllText (tempPath, data);
			if (File.Exists (bakPath)) {
				File.Delete (bakPath);
			}
			// The old file becomes the backup during the swap; ignoreMetadataErrors is true, so
			// attribute or ACL merge errors do not stop the replace.
			File.Replace (tempPath, path, bakPath, true);
			ctx.Logger.Silly ("Successfully Saved File : `{0}`", relativePath);
			// The backup is dropped once the swap has succeeded; a failure here is only logged,
			// and the leftover backup stays available to Load.
			try {
				File.Delete (bakPath);
			} catch (Exception ex) {
				ctx.Logger.Warn ("Exception occured while deleting `{0}` : `{1}`", bakPath, ex);
			}
		}

		/// <summary>
		/// Byte-array counterpart of Save with the same temp, backup and null-deletes steps.
		/// </summary>
		public static void SaveBytes (this Taldavex.IContext ctx, byte[] data, string relativePath)
		{
			var path = ctx.GetAbsolutePath (relativePath);
			var bakPath = path + ".bak";
			var tempPath = path + ".temp";

			if (File.Exists (tempPath)) {
				File.Delete (tempPath);
			}

			if (data == null) {
				if (File.Exists (bakPath)) {
					File.Delete (bakPath);
				}

				if (File.Exists (path)) {
					File.Delete (path);
				}

				return;
			}

			if (!File.Exists (path)) {
				File.WriteAllBytes (path, data);
				return;
			}

			File.WriteAllBytes (tempPath, data);
			if (File.Exists (bakPath)) {
				File.Delete (bakPath);
			}
			File.Replace (tempPath, path, bakPath, true);
			ctx.Logger.Silly ("Successfully Saved File : `{0}`", relativePath);
			try {
				File.Delete (bakPath);
			} catch (Exception ex) {
				ctx.Logger.Warn ("Exception occured while deleting `{0}` : `{1}`", bakPath, ex);
			}
		}

		/// <summary>
		/// Exceptions from Save reject the returned promise instead of reaching the caller, and the
		/// file may not be written yet when this returns.
		/// </summary>
		public static IPromise SaveAsync (this Taldavex.IContext ctx, string data, string relativePath)
		{
			var deferred = new Deferred ();
			ThreadPool.QueueUserWorkItem (state => {
				try {
					ctx.Save (data, relativePath);
					deferred.Resolve ();
				} catch (Exception ex) {
					deferred.Reject (ex);
				}
			});
			return deferred;
		}

		public static void SaveEncrypted (this Taldavex.IContext ctx, string data, string relativePath, string key)
		{
			// ThrowOrExtract throws when encryption fails, so nothing is saved then; LoadEncrypted
			// rebuilds the salt from DeviceIdentifier, so both sides need the same identifier and
			// key.
			var cipherText = CryptoUtil.EncryptStringAES (data, key, Encoding.ASCII.GetBytes (ctx.DeviceIdentifier))
				.ThrowOrExtract ();
			ctx.Save (cipherText, relativePath);
		}

		public static IPromise SaveEncryptedAsync (this Taldavex.IContext ctx, string data, string relativePath, string key)
		{
			var deferred = new Deferred ();
			ThreadPool.QueueUserWorkItem (state => {
				try {
					ctx.SaveEncrypted (data, relativePath, key);
					deferred.Resolve ();
				} catch (Exception ex) {
					deferred.Reject (ex);
				}
			});
			return deferred;
		}

		/// <summary>
		/// A missing file is skipped and any read or parser exception is logged before the next
		/// path is tried. For example, if the main file makes parser throw and the .bak parses, the
		/// .bak value is returned; if both fail, the result carries a new FileLoadException without
		/// the earlier errors.
		/// </summary>
		public static Exceptional<T> Load<T> (this Taldavex.IContext ctx, string relativePath, Func<string, T> parser)
		{
			var path = ctx.GetAbsolutePath (relativePath);
			var bakPath = path + ".bak";

			foreach (var _path in new[] { path, bakPath }) {
				try {
					if (!File.Exists (_path)) {
						continue;
					}
					var text = File.ReadAllText (_path);
					var ret = parser (text);
					ctx.Logger.Debug ("Successfully read file `{0}`", _path);
					return Exceptional<T>.Value (ret);
				} catch (Exception ex) {
					ctx.Logger.Warn ("Exception occured while reading `{0}` : `{1}`", _path, ex);
				}
			}
			return Exceptional<T>.Exception (new FileLoadException ());
		}

		/// <summary>
		/// The byte forms as the game's part calls them: Save&lt;byte[]&gt; and Load with a byte parser.
		/// </summary>
		public static void Save<T> (this Taldavex.IContext ctx, T data, string relativePath)
		{
			// The double cast compiles for any T but throws InvalidCastException at run time
			// unless data is a byte[].
			ctx.SaveBytes ((byte[]) (object) data, relativePath);
		}

		public static Exceptional<T> Load<T> (this Taldavex.IContext ctx, string relativePath, Func<byte[], T> parser)
		{
			return ctx.LoadBytes (relativePath, parser);
		}

		public static Exceptional<T> LoadBytes<T> (this Taldavex.IContext ctx, string relativePath, Func<byte[], T> parser)
		{
			var path = ctx.GetAbsolutePath (relativePath);
			var bakPath = path + ".bak";

			foreach (var _path in new[] { path, bakPath }) {
				try {
					if (!File.Exists (_path)) {
						continue;
					}
					var text = File.ReadAllBytes (_path);
					var ret = parser (text);
					ctx.Logger.Debug ("Successfully read file `{0}`", _path);
					return Exceptional<T>.Value (ret);
				} catch (Exception ex) {
					ctx.Logger.Warn ("Exception occured while reading `{0}` : `{1}`", _path, ex);
				}
			}
			return Exceptional<T>.Exception (new FileLoadException ());
		}

		/// <summary>
		/// Load runs on a thread-pool thread and its Exceptional result is handed to Complete on
		/// the deferred.
		/// </summary>
		public static IPromise<T> LoadAsync<T> (this Taldavex.IContext ctx, string relativePath, Func<string, T> parser)
		{
			var deferred = new Deferred<T> ();
			ThreadPool.QueueUserWorkItem (
				state => deferred.Complete (ctx.Load (relativePath, parser))
			);
			return deferred;
		}

		public static Exceptional<string> Load (this Taldavex.IContext ctx, string relativePath)
		{
			return ctx.Load<string> (relativePath, data => data);
		}

		public static IPromise<string> LoadAsync (this Taldavex.IContext ctx, string relativePath)
		{
			var deferred = new Deferred<string> ();
			ThreadPool.QueueUserWorkItem (
				state => deferred.Complete (ctx.Load (relativePath))
			);
			return deferred;
		}

		public static Exceptional<T> LoadEncrypted<T> (this Taldavex.IContext ctx, string relativePath, string key, Func<string, T> parser)
		{
			// Decryption happens inside the parser, so a main file that fails to decrypt also
			// falls through to the .bak file.
			return ctx.Load (
                relativePath, 
                cipherText => {
				    var plainText = CryptoUtil.DecryptStringAES (cipherText, key, Encoding.ASCII.GetBytes (ctx.DeviceIdentifier)).ThrowOrExtract ();
				    return parser (plainText);
			    }
            );
		}

		public static IPromise<T> LoadEncryptedAsync<T> (this Taldavex.IContext ctx, string relativePath, string key, Func<string, T> parser)
		{
			var deferred = new Deferred<T> ();
			ThreadPool.QueueUserWorkItem (
				state => deferred.Complete (ctx.LoadEncrypted (relativePath, key, parser))
			);
			return deferred;
		}

		public static Exceptional<string> LoadEncrypted (this Taldavex.IContext ctx, string relativePath, string key)
		{
			return ctx.LoadEncrypted<string> (relativePath, key, data => data);
		}

		public static IPromise<string> LoadEncryptedAsync (this Taldavex.IContext ctx, string relativePath, string key)
		{
			var deferred = new Deferred<string> ();
			ThreadPool.QueueUserWorkItem (
				state => deferred.Complete (ctx.LoadEncrypted (relativePath, key))
			);
			return deferred;
		}

		public static Exceptional<IDictionary<string, object>> LoadJson (this Taldavex.IContext ctx, string relativePath)
		{
			// A JSON document whose top level is not an object fails the cast inside the parser
			// and so counts as a load failure for that path.
			return ctx.Load (relativePath, data => (IDictionary<string, object>) Json.Deserialize (data));
		}

		public static IPromise<IDictionary<string, object>> LoadJsonAsync (this Taldavex.IContext ctx, string relativePath)
		{
			var deferred = new Deferred<IDictionary<string, object>> ();
			ThreadPool.QueueUserWorkItem (
				state => deferred.Complete (ctx.LoadJson (relativePath))
			);
			return deferred;
		}

		public static Exceptional<IDictionary<string, object>> LoadEncryptedJson (this Taldavex.IContext ctx, string relativePath, string key)
		{
			return ctx.LoadEncrypted (relativePath, key, data => (IDictionary<string, object>) Json.Deserialize (data));
		}

		public static Exceptional<IDictionary<string, object>> LoadEncryptedJson (this Taldavex.IContext ctx, string relativePath, string key, byte[] salt)
		{
			// Uses the supplied salt in place of the DeviceIdentifier bytes that the other
			// encrypted loaders use.
			return ctx.Load (relativePath, cipherText => (IDictionary<string, object>) Json.Deserialize (CryptoUtil.DecryptStringAES (cipherText, key, salt).ThrowOrExtract ()));
		}

		public static IPromise<IDictionary<string, object>> LoadEncryptedJsonAsync (this Taldavex.IContext ctx, string relativePath, string key)
		{
			var deferred = new Deferred<IDictionary<string, object>> ();
			ThreadPool.QueueUserWorkItem (
				state => deferred.Complete (ctx.LoadEncryptedJson (relativePath, key))
			);
			return deferred;
		}
	}
}
