/*
 * Holds a received file's raw bytes and decodes them to text on request, caching one string per
 * encoding so every handler reuses the same decoding.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Belrera.DMSIntegration.Common;

namespace Belrera.Common
{
	public class DmsFileMessageEventArg : MessageHandledEventArgs
	{
		private ConcurrentDictionary<int, string> stringCache = new ConcurrentDictionary<int, string>();

		public DmsFileMessageEventArg(byte[] buffer)
		{
			Buffer = buffer;
		}

		public byte[] Buffer { get; }

		public string GetString(Encoding encoding)
		{
			// The cache is keyed by code page, so two encodings with the same code page but other
			// differing settings share one cached string.
			var key = (encoding ?? throw new ArgumentNullException(nameof(encoding))).CodePage;
			return stringCache.GetOrAdd(key, (_) =>
			{
				using (var stream = new MemoryStream(Buffer, false))
				{
					using (var reader = new StreamReader(stream, encoding))
					{
						return reader.ReadToEnd();
					}
				}
			});
		}
	}
}
