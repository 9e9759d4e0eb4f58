/*
 * Loads the plugin into the stub engine and prints what ZNetScene and ObjectDB hold: a new scene,
 * a menu DB copied from a game DB that has not woken, that game DB once woken, and a scene made
 * after the plugin is destroyed.
 */
using System;
using System.Linq;
using UnityEngine;
using VeldaVex;

Launch plugin = new GameObject("BepInEx").AddComponent<Launch>();
ZNetScene scene = new GameObject("ZNetScene").AddComponent<ZNetScene>();
Console.WriteLine("ZNetScene finds: " + string.Join(", ", scene.m_prefabs.Where(prefab => scene.GetPrefab(prefab.name) == prefab).Select(prefab => prefab.name)));

GameObject gameObject = new GameObject("ObjectDB");
// The object is inactive, so ObjectDB.Awake waits for SetActive(true), and the copy below reads a
// DB that has not woken.
gameObject.SetActive(false);
ObjectDB game = gameObject.AddComponent<ObjectDB>();
game.m_items.Add(new GameObject("Amber"));
game.m_recipes.Add(new Recipe());

ObjectDB menu = new GameObject("menu").AddComponent<ObjectDB>();
Console.WriteLine("Menu ObjectDB items after Awake: " + menu.m_items.Count);
menu.CopyOtherDB(game);
Console.WriteLine("Menu ObjectDB after CopyOtherDB: " + Items(menu));
gameObject.SetActive(true);
Console.WriteLine("Game ObjectDB after Awake: " + Items(game));

UnityEngine.Object.Destroy(plugin);
Console.WriteLine("ZNetScene prefabs after unload: " + new GameObject("ZNetScene").AddComponent<ZNetScene>().m_prefabs.Count);

static string Items(ObjectDB db)
{
	return string.Join(", ", db.m_items.Select(item => item.name)) + "; GetItemPrefab finds " + db.GetItemPrefab("Krump_Serpent_Attack")?.name;
}
