// Stand-in for the Unity engine, with only the members that are called.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Unity defers destruction to the end of the frame and then removes the object; this stub
		/// only calls OnDestroy at once by reflection and leaves the object usable.
		/// </summary>
		public static void Destroy(Object obj)
		{
			Call(obj, "OnDestroy");
		}

		internal static void Call(Object obj, string method)
		{
			obj.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(obj, null);
		}
	}

	public class MonoBehaviour : Object
	{
	}

	public class GameObject : Object
	{
		private bool active = true;
		private Action asleep;
		private readonly List<MonoBehaviour> components = new();

		public GameObject(string name)
		{
			this.name = name;
		}

		// Components added while inactive wake when the object is set active.
		public void SetActive(bool value)
		{
			active = value;
			if (active)
			{
				asleep?.Invoke();
				asleep = null;
			}
		}

		public T AddComponent<T>() where T : MonoBehaviour
		{
			return (T)AddComponent(typeof(T));
		}

		internal MonoBehaviour AddComponent(Type type)
		{
			MonoBehaviour component = (MonoBehaviour)Activator.CreateInstance(type);
			components.Add(component);
			asleep += () => Call(component, "Awake");
			SetActive(active);
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	// Reads the placeholder bundle: a line an asset, its path, then its components.
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, string[]> assets = new();

		public static AssetBundle LoadFromStream(Stream stream)
		{
			AssetBundle bundle = new AssetBundle();
			foreach (string line in new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] words = line.Split(' ');
				bundle.assets[words[0]] = words[1..];
			}
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			if (!assets.TryGetValue(name, out string[] types))
			{
				return null;
			}
			GameObject prefab = new GameObject(Path.GetFileNameWithoutExtension(name));
			foreach (string type in types)
			{
				prefab.AddComponent(Type.GetType(type, true));
			}
			return prefab as T;
		}
	}
}
