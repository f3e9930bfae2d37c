// Stand-in for the engine's Resources.Load: a prefab the host registered under the path; else a
// text asset from the Resources folder beside the program; else, for a sprite, a texture or art
// the host names, a blank placeholder; else null, as the engine gives for a missing asset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			Object asset;
			if (!loaded.TryGetValue(path, out asset) || asset == null || !type.IsInstanceOfType(asset))
			{
				asset = Find(path, type);
				if (asset != null) loaded[path] = asset;
			}
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		static Object Find(string path, Type type)
		{
			Func<GameObject> build;
			if (Engine.TryGetPrefab(path, out build)) return Engine.BuildAsset(build);

			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
				foreach (string extension in textExtensions)
				{
					string file = Path.Combine(folder, path + extension);
					if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				}
			}

			Type registered = Engine.ArtType(path);
			Type art = type != typeof(Object) ? type : registered;
			if (art == typeof(Sprite)) return Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
			if (art == typeof(Texture2D) || art == typeof(Texture)) return new Texture2D(8, 8);
			if (art == typeof(GameObject) && registered == typeof(GameObject))
				return Engine.BuildAsset(() => new GameObject(Path.GetFileName(path)));
			return null;
		}
	}
}
