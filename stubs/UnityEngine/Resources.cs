// Stand-in for Unity's UnityEngine.Resources (reads files from the Resources folder beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		static string Folder
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); }
		}

		// TextAsset from Resources/<path>.json, .txt or .bytes; Texture2D or Sprite from .png or .jpg; null if missing.
		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string basePath = Path.Combine(Folder, path);
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string extension in new[] { ".json", ".txt", ".bytes" })
				{
					if (File.Exists(basePath + extension))
					{
						TextAsset asset = new TextAsset(File.ReadAllText(basePath + extension));
						asset.name = Path.GetFileName(path);
						return asset;
					}
				}
			}
			if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Sprite))
			{
				foreach (string extension in new[] { ".png", ".jpg", ".jpeg" })
				{
					if (File.Exists(basePath + extension))
					{
						Texture2D texture = LoadTexture(basePath + extension);
						if (texture == null || systemTypeInstance == typeof(Texture2D))
						{
							return texture;
						}
						return MakeSprite(texture);
					}
				}
			}
			return null;
		}

		// Sprites from the PNG files in Resources/<path>/ sorted by name (or Resources/<path>.png); empty if none.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(Texture2D))
			{
				string folder = Path.Combine(Folder, path ?? "");
				List<string> files = new List<string>();
				if (Directory.Exists(folder))
				{
					files.AddRange(Directory.GetFiles(folder, "*.png"));
					files.Sort(StringComparer.Ordinal);
				}
				else if (File.Exists(folder + ".png"))
				{
					files.Add(folder + ".png");
				}
				foreach (string file in files)
				{
					Texture2D texture = LoadTexture(file);
					if (texture != null)
					{
						found.Add(typeof(T) == typeof(Sprite) ? MakeSprite(texture) as T : texture as T);
					}
				}
			}
			return found.ToArray();
		}

		// Every GameObject and component, active or not, that is assignable to T (Unity's editor-style search).
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object candidate in Lifecycle.LiveObjects(typeof(T), true))
			{
				found.Add((T)candidate);
			}
			return found.ToArray();
		}

		static Texture2D LoadTexture(string file)
		{
			Texture2D texture = new Texture2D(2, 2);
			if (!texture.LoadImage(File.ReadAllBytes(file)))
			{
				return null;
			}
			texture.name = Path.GetFileNameWithoutExtension(file);
			return texture;
		}

		static Sprite MakeSprite(Texture2D texture)
		{
			Sprite sprite = new Sprite();
			sprite.name = texture.name;
			return sprite;
		}
	}
}
