// Stand-in for the game's classes that are patched and called.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
}

public class Recipe
{
}

public class ZNetScene : MonoBehaviour
{
	public List<GameObject> m_prefabs = new();
	private readonly Dictionary<int, GameObject> m_namedPrefabs = new();

	private void Awake()
	{
		foreach (GameObject prefab in m_prefabs)
		{
			m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
		}
	}

	public GameObject GetPrefab(string name)
	{
		return m_namedPrefabs.GetValueOrDefault(name.GetStableHashCode());
	}
}

public class ObjectDB : MonoBehaviour
{
	public static ObjectDB instance;
	public List<GameObject> m_items = new();
	public List<Recipe> m_recipes = new();
	private Dictionary<int, GameObject> m_itemByHash;

	private void Awake()
	{
		instance = this;
		UpdateItemHashes();
	}

	public void CopyOtherDB(ObjectDB other)
	{
		m_items = other.m_items.ToList();
		m_recipes = other.m_recipes.ToList();
		UpdateItemHashes();
	}

	private void UpdateItemHashes()
	{
		m_itemByHash = m_items.ToDictionary(item => item.name.GetStableHashCode());
	}

	public GameObject GetItemPrefab(string name)
	{
		return m_itemByHash.GetValueOrDefault(name.GetStableHashCode());
	}
}

public static class StringHash
{
	public static int GetStableHashCode(this string text)
	{
		return text.Aggregate(17, (hash, c) => hash * 31 + c);
	}
}
