using System;
using UnityEngine;
using Blocksters.Terrain.chunk;

public static class Helper
{
	public static readonly Block NoneBlock = new Block(BlockTypes.None);
	public static readonly Block AcidBlock = new Block(BlockTypes.Acid);

	static readonly DateTime dateEpoch = new DateTime(2000, 1, 1);

	// Throws ArgumentException for a name the enum does not have.
	public static T ParseEnum<T>(string value)
	{
		return (T)Enum.Parse(typeof(T), value);
	}

	public static void DestroyChildren(GameObject parent)
	{
		foreach (Transform child in parent.transform)
			UnityEngine.Object.Destroy(child.gameObject);
	}

	// Whole hours since 2000 in the low 21 bits, so the bits above stay free (GiftInventory keeps an
	// index there).
	public static int SerializeDate(DateTime date)
	{
		return (int)(date - dateEpoch).TotalHours & 0x1FFFFF;
	}

	public static DateTime DeserializeDate(int value)
	{
		return dateEpoch.AddHours(value & 0x1FFFFF);
	}

	// The ray from the main camera straight ahead, through the centre of the screen.
	public static Ray GetCameraRay()
	{
		Transform eye = Camera.main.transform;
		return new Ray(eye.position, eye.forward);
	}
}
