// Stand-in for the NGUI toolkit: UIGrid (fixed cells) and UITable (cells sized by their widgets), laying out their children when repositioned.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in cells of a fixed size, in rows or columns, sorted as set.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly = false;
	public bool hideInactive = false;
	public System.Comparison<Transform> onCustomSort;

	bool mReposition = false;

	/// <summary>Set to lay the children out again on the next frame.</summary>
	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	/// <summary>The children to lay out (active ones only when hideInactive), in the grid's sort order.</summary>
	public List<Transform> GetChildList ()
	{
		return SortedChildren(transform, hideInactive, (int)sorting, onCustomSort);
	}

	/// <summary>A grid's or table's children to lay out (active ones only when hideInactive), sorted by the Sorting value
	/// that both name alike (None, Alphabetic, Horizontal, Vertical, Custom).</summary>
	internal static List<Transform> SortedChildren (Transform myTrans, bool hideInactive, int sorting, System.Comparison<Transform> onCustomSort)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorting == (int)Sorting.Alphabetic) StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == (int)Sorting.Horizontal) StableSort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == (int)Sorting.Vertical) StableSort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (sorting == (int)Sorting.Custom && onCustomSort != null) StableSort(list, onCustomSort);
		return list;
	}

	internal static void StableSort (List<Transform> list, System.Comparison<Transform> cmp)
	{
		List<Transform> copy = new List<Transform>(list);
		list.Sort((a, b) => { int c = cmp(a, b); return c != 0 ? c : copy.IndexOf(a).CompareTo(copy.IndexOf(b)); });
	}

	public Transform GetChild (int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	protected virtual void Start ()
	{
		Reposition();
	}

	void Update ()
	{
		if (mReposition) Reposition();
	}

	/// <summary>Puts each child in its cell now.</summary>
	public virtual void Reposition ()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		Vector3[] pos = new Vector3[list.Count];
		for (int i = 0; i < list.Count; ++i)
		{
			float z = list[i].localPosition.z;
			pos[i] = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		// The pivot says which part of the whole block sits at the grid's origin.
		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float w = arrangement == Arrangement.Horizontal ? maxX * cellWidth : maxY * cellWidth;
			float h = arrangement == Arrangement.Horizontal ? maxY * cellHeight : maxX * cellHeight;
			float fx = Mathf.Lerp(0f, w, po.x);
			float fy = Mathf.Lerp(-h, 0f, po.y);
			for (int i = 0; i < pos.Length; ++i) { pos[i].x -= fx; pos[i].y -= fy; }
		}
		for (int i = 0; i < list.Count; ++i) list[i].localPosition = pos[i];
	}
}

/// <summary>Lays its children out in a table whose cells take the size of each child's widgets.</summary>
public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	// The game's tables are single-column lists; with no scene file to say so, one column is the default.
	public int columns = 1;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public bool hideInactive = true;
	public System.Comparison<Transform> onCustomSort;

	bool mReposition = false;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList ()
	{
		return UIGrid.SortedChildren(transform, hideInactive, (int)sorting, onCustomSort);
	}

	protected virtual void Start () { Reposition(); }

	void LateUpdate ()
	{
		if (mReposition) Reposition();
	}

	/// <summary>Measures each child's widgets and places the children row by row.</summary>
	public virtual void Reposition ()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rows = list.Count == 0 ? 0 : (list.Count + cols - 1) / cols;
		Vector3[] mins = new Vector3[list.Count], maxs = new Vector3[list.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < list.Count; ++i)
		{
			Vector3 lo, hi;
			if (!NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i], out lo, out hi)) { lo = Vector3.zero; hi = Vector3.zero; }
			Vector3 s = list[i].localScale;
			lo = new Vector3(lo.x * s.x, lo.y * s.y, 0f);
			hi = new Vector3(hi.x * s.x, hi.y * s.y, 0f);
			mins[i] = lo;
			maxs[i] = hi;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], hi.x - lo.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], hi.y - lo.y);
		}
		float totalW = 0f, totalH = 0f;
		foreach (float w in colWidth) totalW += w;
		foreach (float h in rowHeight) totalH += h;
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		float ox = Mathf.Lerp(0f, totalW, po.x);
		float oy = direction == Direction.Down ? Mathf.Lerp(-totalH, 0f, po.y) : Mathf.Lerp(0f, totalH, po.y);

		float y = 0f;
		for (int r = 0; r < rows; ++r)
		{
			float x = 0f;
			for (int c = 0; c < cols; ++c)
			{
				int i = r * cols + c;
				if (i >= list.Count) break;
				Transform t = list[i];
				Vector3 p = t.localPosition;
				p.x = x - mins[i].x - ox;
				if (direction == Direction.Down) p.y = -y - maxs[i].y - oy;
				else p.y = y - mins[i].y - oy;
				t.localPosition = p;
				x += colWidth[c];
			}
			y += rowHeight[r];
		}
	}
}
