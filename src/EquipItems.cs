using UnityEngine;

/// <summary>
/// If you want to give your characters some starting equipment, attach this script to them.
/// Insert the IDs of the items you want to be equipped from start.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		// When there are no IDs, nothing is equipped, but the component still removes itself
		// below.
		if (itemIDs != null && itemIDs.Length > 0)
		{
			var equipment = GetComponent<InvEquipment>();
			if (equipment == null) equipment = gameObject.AddComponent<InvEquipment>();

			// Arbitrarily choose the highest possible quality we will be equipping
			int highestQuality = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int itemID = itemIDs[i];
				var baseItem = InvDatabase.FindByID(itemID);

				if (baseItem != null)
				{
					var item = new InvGameItem(itemID, baseItem);
					item.quality = (InvGameItem.Quality)Random.Range(0, highestQuality);
					// NGUITools.RandomRange gives a level inside the base item's min–max range.
					item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
					equipment.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + itemID);
			}
		}
		// Removes only this component once equipping is done, so Start never runs twice.
		Destroy(this);
	}
}
