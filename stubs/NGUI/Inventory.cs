// Stand-in for the NGUI toolkit's example inventory: InvBaseItem, InvGameItem, InvDatabase and InvEquipment.
using System.Collections.Generic;
using UnityEngine;

/// <summary>An item as the database describes it: its slot and the range of levels it comes in.</summary>
[System.Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket }

	public int id16 = 0;
	public string name = "New Item";
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}

/// <summary>One item a character holds: a base item with a quality and a level.</summary>
[System.Serializable]
public class InvGameItem
{
	public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary }

	[SerializeField] int mBaseItemID = 0;
	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;
	InvBaseItem mBaseItem;

	public InvGameItem (int id, InvBaseItem bi) { mBaseItemID = id; mBaseItem = bi; }

	public InvBaseItem baseItem { get { return mBaseItem ?? (mBaseItem = InvDatabase.FindByID(mBaseItemID)); } }
}

/// <summary>A list of base items. Every enabled database is in InvDatabase.list; an item's id holds its database id in the upper 16 bits.</summary>
public class InvDatabase : MonoBehaviour
{
	static List<InvDatabase> mList = new List<InvDatabase>();

	public static List<InvDatabase> list { get { return mList; } }

	public int databaseID = 0;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	void OnEnable () { if (!mList.Contains(this)) mList.Add(this); }
	void OnDisable () { mList.Remove(this); }

	public static InvBaseItem FindByID (int id32)
	{
		int dbID = (id32 >> 16) & 0xFFFF;
		int id16 = id32 & 0xFFFF;
		foreach (InvDatabase db in mList)
		{
			if (db == null || db.databaseID != dbID) continue;
			foreach (InvBaseItem item in db.items) if (item != null && item.id16 == id16) return item;
		}
		return null;
	}
}

/// <summary>The items a character wears, one per slot.</summary>
public class InvEquipment : MonoBehaviour
{
	InvGameItem[] mItems;

	/// <summary>Wears the item in its slot; returns what was there before (or the item itself when it has no slot).</summary>
	public InvGameItem Equip (InvGameItem item)
	{
		if (item == null || item.baseItem == null || item.baseItem.slot == InvBaseItem.Slot.None) return item;
		int count = System.Enum.GetValues(typeof(InvBaseItem.Slot)).Length - 1;
		if (mItems == null) mItems = new InvGameItem[count];
		int index = (int)item.baseItem.slot - 1;
		InvGameItem prev = mItems[index];
		mItems[index] = item;
		return prev;
	}
}
