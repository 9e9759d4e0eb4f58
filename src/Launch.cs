/*
 * Loads an embedded asset bundle when the plugin starts, takes named monster and attack prefabs
 * from it, and hands them to the game through Harmony patches. Awake loads the bundle before
 * PatchAll, so the static prefab and attack lists are filled before any patched method reads them.
 * The ZNetScene patch adds both lists to the scene's prefab list. The two ObjectDB patches
 * register only the attack prefabs as items, through AddNewPrefab, which waits until the database
 * looks ready and skips names it already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace VeldaVex
{
	[BepInPlugin("quaralin.VeldaVex", "VeldaVex", "1.0.3")]
	public class Launch : BaseUnityPlugin
	{
		/// <summary>
		/// The same ID is what UnpatchSelf in OnDestroy uses to remove only this plugin's patches.
		/// </summary>
		private readonly Harmony harmony = new Harmony("quaralin.VeldaVex");
		public static AssetBundle assetBundle;
		private static List<GameObject> prefabs = new();
		private static List<GameObject> attacks = new();
		/// <summary>
		/// Only the first entry is ever loaded, by LoadAllAssetBundles.
		/// </summary>
		public static string[] bundleNames = new string[] { "quaralinmonsters" };
		public static string[] attackNames = new string[]
		{
			"Krump_Serpent_Attack"
		};
		/// <summary>
		/// Each name becomes an asset path inside the bundle, e.g. Krump_Fish01 is loaded from
		/// Assets/CustomItems/ZMonsters/Krump_Fish01.prefab.
		/// </summary>
		public static string[] prefabNames = new string[]
		{
			"Krump_Fish01",
			 "Krump_Fish02",
			  "Krump_Fish03",
			  "Krump_Fish04",
			  "Krump_Fish05",
			  "Krump_Fish06",
			  "Krump_Fish07",
			  "Krump_Fish08",
			  "Krump_Fish09",
			  "Krump_Fish10",
			  "Krump_Fish11",
			   "Krump_Fish12",
			   "Krump_Fish13",
			"Krump_Fish14",
			 "Krump_Fish15",
			  "Krump_Whale03",
			  "Krump_Whale04",
			  "Krump_Serpent01",
  "Krump_FloatingIsland",
 "Krump_FloatingIsland_Solid",
 "Krump_water_surface_collider"

		};

		private void Awake()
		{

			LoadAllAssetBundles();
			harmony.PatchAll();
		}
		private void OnDestroy()
		{
			harmony.UnpatchSelf();
		}
		private static bool IsObjectDBValid()
		{
			// The null check comes first so the later conditions never dereference a missing
			// instance.
			return ObjectDB.instance != null && ObjectDB.instance.m_items.Count != 0 && ObjectDB.instance.m_recipes.Count != 0 && (ObjectDB.instance.GetItemPrefab("Amber") != null);
			// checking if Amber exists is to make sure the DB is actually ready, because count can be non-zero before the game is fully loaded
		}
 
		public static void LoadAllAssetBundles()
        {
			assetBundle = GetAssetBundleFromResources(Launch.bundleNames[0]);
			LoadPrefabs(Launch.assetBundle);
		}
		private static void LoadPrefabs(AssetBundle assetBundle)
		{
			foreach (string prefabName in prefabNames)
			{
				GameObject gameObject = assetBundle.LoadAsset<GameObject>("Assets/CustomItems/ZMonsters/" + prefabName + ".prefab");
				gameObject.SetActive(true);
				prefabs.Add(gameObject);
			}
			foreach (string attackName in attackNames)
			{
				GameObject gameObject = assetBundle.LoadAsset<GameObject>("Assets/CustomItems/ZMonsters/" + attackName + ".prefab");
				gameObject.SetActive(true);
				attacks.Add(gameObject);
			}
		}
		public static AssetBundle GetAssetBundleFromResources(string filename)
		{
			var execAssembly = Assembly.GetExecutingAssembly();
			// Matching is by suffix, and Single throws unless exactly one embedded resource name
			// ends with the given filename.
			var resourceName = execAssembly.GetManifestResourceNames().Single(str => str.EndsWith(filename));

			// The using declaration disposes the stream when the method returns.
			using var stream = execAssembly.GetManifestResourceStream(resourceName);
			return AssetBundle.LoadFromStream(stream);
		}
		private static void AddNewPrefab(GameObject newPrefab)

		{
			if (!IsObjectDBValid())
			{
				// no possibility to add prefabs right now. We need objectDB to be ready
				return;
			}

			ItemDrop newItemDrop = newPrefab.GetComponent<ItemDrop>();

			if (newItemDrop == null)
			{
				Debug.LogError(newPrefab.name + " - ItemDrop not found on prefab");
				return;
			}

			if (ObjectDB.instance.GetItemPrefab(newPrefab.name) != null)
			{
				// skip adding new item to object db as it already exists
				return;
			}

			ObjectDB.instance.m_items.Add(newPrefab);
			// Both m_items and the private m_itemByHash map are updated, keyed by the name's
			// stable hash, so the item is found in the list and by hash.
			Dictionary<int, GameObject> m_itemByHash = (Dictionary<int, GameObject>)typeof(ObjectDB).GetField("m_itemByHash", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ObjectDB.instance);
			m_itemByHash[newPrefab.name.GetStableHashCode()] = newPrefab;

			Debug.Log(newPrefab.name + " - Added to the Game");
		}

		// adds assetbundle prefab to the game scene
		[HarmonyPatch(typeof(ZNetScene), "Awake")]
		public static class ZNetScene_Awake_Patch
		{
			// assets implictly populate m_namedPrefabs in ZNetScene.Awake() before Prefixes, so here we add them to its list
			public static void Prefix(ZNetScene __instance)
			{
				if (__instance == null)
				{
					return;
				}
				// The lists are never cleared, so every ZNetScene.Awake adds the same objects
				// again.
				foreach (GameObject prefab in prefabs)
				{
					__instance.m_prefabs.Add(prefab);
				}
				foreach (GameObject attack in attacks)
				{
					__instance.m_prefabs.Add(attack);
				}
			}
		}

		// runs after ObjectDB.CopyOtherDB (vanilla one)
		[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB))]
		public static class ObjectDB_CopyOtherDB_Patch
		{
			/// <summary>
			/// Both this and the Awake postfix run AddNewPrefab on the attacks. The name check
			/// inside it keeps the second pass from adding duplicates.
			/// </summary>
			public static void Postfix()
			{
				foreach (GameObject a in attacks)
				{
					AddNewPrefab(a);
				}
			}
		}

		// runs after ObjectDb.Awake
		[HarmonyPatch(typeof(ObjectDB), "Awake")]
		public static class ObjectDB_Awake_Patch

		{
			public static void Postfix()

			{
				foreach (GameObject a in attacks)
				{
					AddNewPrefab(a);
				}
			}
		}
	}
}
