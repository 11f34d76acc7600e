// Part of the engine stand-in: WWW (real HTTP through HttpClient, file:// reads), WWWForm and AssetBundle (a zip of named assets).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}

	public class WWW
	{
		static HttpClient client;
		readonly string url;
		volatile bool done;
		long received, total = -1;
		byte[] data;
		string err;
		AssetBundle bundle;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			if (client == null) client = new HttpClient();
			HttpClient c = client;
			Task.Run(() => Fetch(c, form));
		}

		internal static void ResetState()
		{
			if (client != null) client.Dispose();
			client = null;
		}

		async Task Fetch(HttpClient c, WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					data = File.ReadAllBytes(url.Substring(7));
					return;
				}
				HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
				using (HttpResponseMessage resp = await c.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
				{
					total = resp.Content.Headers.ContentLength ?? -1;
					Stream s = await resp.Content.ReadAsStreamAsync();
					MemoryStream ms = new MemoryStream();
					byte[] buf = new byte[16384];
					int n;
					while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0)
					{
						ms.Write(buf, 0, n);
						Interlocked.Add(ref received, n);
					}
					data = ms.ToArray();
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				err = e.Message;
			}
			finally
			{
				done = true;
			}
		}

		public bool isDone { get { return done; } }
		public float progress
		{
			get
			{
				if (done) return 1;
				long t = Interlocked.Read(ref total);
				return t > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref received) / t) : 0;
			}
		}
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { Ready(); return data ?? new byte[0]; } }
		public string text { get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd(); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				t.name = Path.GetFileNameWithoutExtension(url.Split('?')[0]);
				return t;
			}
		}

		public AssetBundle assetBundle { get { return bundle ?? (bundle = AssetBundle.CreateFromMemoryImmediate(bytes)); } }

		void Ready() { if (!done) throw new InvalidOperationException("WWW is not ready downloading yet"); }

		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}

	public class AssetBundle : Object
	{
		Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static AssetBundle CreateFromFile(string path) { return File.Exists(path) ? CreateFromMemoryImmediate(File.ReadAllBytes(path)) : null; }

		/// <summary>
		/// Reads the bytes as a zip archive and turns each entry into a texture (.png), an audio
		/// clip (.wav) or a text asset named by its file name without extension; Unity bundles use
		/// their own format, which this stub cannot read.
		/// </summary>
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			AssetBundle b = new AssetBundle();
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.Name == "") continue;
						MemoryStream ms = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(ms);
						string name = Path.GetFileNameWithoutExtension(e.Name), ext = Path.GetExtension(e.Name).ToLowerInvariant();
						Object o;
						if (ext == ".png") { Texture2D t = new Texture2D(0, 0); t.LoadImage(ms.ToArray()); o = t; }
						else if (ext == ".wav") o = Wav(name, ms.ToArray());
						else o = new TextAsset(name, ms.ToArray());
						o.name = name;
						b.assets[name] = o;
					}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle");
				return null;
			}
			return b;
		}

		static AudioClip Wav(string name, byte[] d)
		{
			int channels = 1, rate = 44100, bits = 16, samples = 0;
			for (int p = 12; p + 8 <= d.Length;)
			{
				string id = Encoding.ASCII.GetString(d, p, 4);
				int size = BitConverter.ToInt32(d, p + 4);
				if (size < 0) break;
				if (id == "fmt " && p + 24 <= d.Length)
				{
					channels = BitConverter.ToInt16(d, p + 10);
					rate = BitConverter.ToInt32(d, p + 12);
					bits = BitConverter.ToInt16(d, p + 22);
				}
				else if (id == "data")
					samples = Math.Min(size, d.Length - p - 8) / Math.Max(1, channels * bits / 8);
				p += 8 + size + (size & 1);
			}
			// Only the WAV header is read: the clip gets its sample count, channels and rate but
			// no sample data.
			return AudioClip.Create(name, samples, channels, rate, false, false);
		}

		public Object[] LoadAll() { return assets == null ? new Object[0] : new List<Object>(assets.Values).ToArray(); }
		/// <summary>
		/// The flag is ignored and only the asset table is dropped; in Unity, true also destroys
		/// the objects already loaded from the bundle.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { assets = null; }
	}
}
