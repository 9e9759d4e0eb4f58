// Stand-in for the BepInEx plugin loader: only the members that the plugin uses.
using System;
using UnityEngine;

namespace BepInEx
{
	public class BepInPlugin : Attribute
	{
		public BepInPlugin(string GUID, string Name, string Version)
		{
		}
	}

	public class BaseUnityPlugin : MonoBehaviour
	{
	}
}
