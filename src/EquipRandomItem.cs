using UnityEngine;

/// <summary>
/// Attach this to a button -- each time it's clicked it will equip a random item.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Only the first database in InvDatabase.list is used, and it must exist or this throws.
		var items = InvDatabase.list[0].items;

		if (items.Count == 0) return;

		int highestQuality = 12;
		int index = Random.Range(0, items.Count);

		var bi = items[index];
		// The list index is used as the item ID, which matches an ID only if the first database's
		// IDs run 0, 1, 2 and so on.
		var item = new InvGameItem(index, bi);
		// The int overload excludes 12, so quality ranges from 0 to 11.
		item.quality = (InvGameItem.Quality)Random.Range(0, highestQuality);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

		equipment.Equip(item);
	}
}
