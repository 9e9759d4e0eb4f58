/*
 * Runs xUnit facts on one shared plugin instance against the stub engine and game. They check its
 * Harmony patches, the prefabs ZNetScene finds, and the items ObjectDB gets on Awake and on
 * CopyOtherDB. Facts that change shared state, such as the private attacks list or the patches,
 * restore it before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using VeldaVex;
using Xunit;

// One class, so its tests run one at a time on the plugin loaded once.
public class LaunchTests
{
	private const string Attack = "Krump_Serpent_Attack";
	private static readonly Launch plugin;

	static LaunchTests()
	{
		plugin = new GameObject("BepInEx").AddComponent<Launch>();
	}

	private static GameObject GameDB()
	{
		GameObject gameObject = new GameObject("ObjectDB");
		gameObject.SetActive(false);
		// The GameObject is inactive here, so this ObjectDB's Awake does not run until a caller
		// sets it active; callers either copy from it while it is unwoken or wake it.
		ObjectDB db = gameObject.AddComponent<ObjectDB>();
		db.m_items.Add(new GameObject("Amber"));
		db.m_recipes.Add(new Recipe());
		return gameObject;
	}

	[Fact]
	public void LoadAppliesThreePatches()
	{
		Assert.Equal(3, new Harmony("quaralin.VeldaVex").GetPatchedMethods().Count());
	}

	[Fact]
	public void SceneFindsEachPrefab()
	{
		ZNetScene scene = new GameObject("ZNetScene").AddComponent<ZNetScene>();
		// The ?.name turns a missing prefab into a null that fails the equality check instead of
		// throwing.
		Assert.All(Launch.prefabNames.Append(Attack), name => Assert.Equal(name, scene.GetPrefab(name)?.name));
	}

	[Fact]
	public void EmptyDBIsSkippedThenCopyOtherDBAdds()
	{
		ObjectDB menu = new GameObject("menu").AddComponent<ObjectDB>();
		Assert.Empty(menu.m_items);
		menu.CopyOtherDB(GameDB().GetComponent<ObjectDB>());
		Assert.Equal(2, menu.m_items.Count);
		Assert.Contains(menu.GetItemPrefab(Attack), menu.m_items);
	}

	[Fact]
	public void AwakeAddsAndCopyDoesNotAddTwice()
	{
		GameObject gameObject = GameDB();
		gameObject.SetActive(true);
		ObjectDB game = gameObject.GetComponent<ObjectDB>();
		Assert.Contains(game.GetItemPrefab(Attack), game.m_items);
		ObjectDB menu = new GameObject("menu").AddComponent<ObjectDB>();
		menu.CopyOtherDB(game);
		Assert.Single(menu.m_items, item => item.name == Attack);
	}

	[Fact]
	public void NoItemDropIsNotAdded()
	{
		List<GameObject> attacks = (List<GameObject>)typeof(Launch).GetField("attacks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		GameObject broken = new GameObject("Broken");
		attacks.Add(broken);
		// ObjectDB.instance in the assertion is this menu DB: its Awake ran when it was added,
		// while the DB from GameDB stays inactive and never sets instance.
		new GameObject("menu").AddComponent<ObjectDB>().CopyOtherDB(GameDB().GetComponent<ObjectDB>());
		// The prefab is removed before asserting, so a failing assertion does not leave a prefab
		// without an ItemDrop in the static list that later facts share.
		attacks.Remove(broken);
		Assert.DoesNotContain(broken, ObjectDB.instance.m_items);
	}

	[Fact]
	public void OnDestroyUnpatchesOnlyItsOwn()
	{
		MethodInfo awake = AccessTools.Method(typeof(ObjectDB), "Awake");
		Harmony other = new Harmony("other");
		// A postfix of its own: Unpatch takes a patch method off for every owner.
		other.Patch(awake, postfix: new HarmonyMethod(typeof(Launch.ObjectDB_CopyOtherDB_Patch), "Postfix"));
		Object.Destroy(plugin);
		// State is captured before the cleanup, which unpatches the other owner and reapplies the
		// plugin's patches for later facts.
		string[] owners = Harmony.GetPatchInfo(awake).Owners.ToArray();
		bool patched = Harmony.HasAnyPatches("quaralin.VeldaVex");
		other.UnpatchSelf();
		new Harmony("quaralin.VeldaVex").PatchAll(typeof(Launch).Assembly);
		Assert.False(patched);
		Assert.Equal(new[] { "other" }, owners);
	}
}
