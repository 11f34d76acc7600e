// Part of the engine stand-in: textures (PNG), text assets and Resources.Load from the Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		byte[] png;

		public Texture2D(int width, int height) { w = width; h = height; name = ""; }

		/// <summary>
		/// Only the PNG signature and header size are read here; no pixels are decoded and JPEG is
		/// refused, unlike Unity, which decodes PNG and JPG.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (data[i] != sig[i]) return false;
			w = BigEndian(data, 16); h = BigEndian(data, 20);
			png = data;
			return true;
		}

		static int BigEndian(byte[] b, int o) { return b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]; }

		public byte[] EncodeToPNG()
		{
			if (png != null) return (byte[])png.Clone();
			int cw = Math.Max(w, 1), ch = Math.Max(h, 1);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				z.Write(new byte[(cw * 4 + 1) * ch], 0, (cw * 4 + 1) * ch);
			MemoryStream o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			Put(ihdr, 0, cw); Put(ihdr, 4, ch);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr);
			Chunk(o, "IDAT", raw.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static void Put(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[data.Length + 12];
			Put(b, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Put(b, data.Length + 8, (int)~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public class TextAsset : Object
	{
		byte[] data;
		internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text { get { return new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd(); } }
	}

	public static class Resources
	{
		static Dictionary<string, string> files;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static string Root()
		{
			string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
			if (!string.IsNullOrEmpty(env)) return env;
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
			return null;
		}

		public static Object Load(string path)
		{
			if (files == null)
			{
				files = new Dictionary<string, string>();
				string root = Root();
				if (root != null)
					foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
						files[Key(Path.ChangeExtension(Path.GetRelativePath(root, f), null))] = f;
			}
			string key = Key(path);
			Object o;
			if (cache.TryGetValue(key, out o)) return o;
			string file;
			if (!files.TryGetValue(key, out file)) return null;
			byte[] data = File.ReadAllBytes(file);
			string name = Path.GetFileNameWithoutExtension(file);
			if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
			{
				Texture2D t = new Texture2D(0, 0);
				t.LoadImage(data);
				t.name = name;
				o = t;
			}
			else
				o = new TextAsset(name, data);
			return cache[key] = o;
		}

		static string Key(string p) { return p.Replace('\\', '/').Trim('/').ToLowerInvariant(); }

		public static void UnloadUnusedAssets() { cache.Clear(); }
	}
}
