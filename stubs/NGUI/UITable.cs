// Stand-in for NGUI's UITable: Reposition lays the active children out in rows of `columns`
// (0 = one row), each column as wide and each row as tall as its largest child's widget bounds,
// top-left aligned, going right and down from the table's origin.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding = Vector2.zero;

	public void Reposition()
	{
		var children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf)
				children.Add(child);
		}

		int count = children.Count;
		var mins = new Vector3[count];
		var maxs = new Vector3[count];
		int cols = columns > 0 ? Mathf.Min(columns, Mathf.Max(count, 1)) : Mathf.Max(count, 1);
		int rows = (count + cols - 1) / cols;
		var colWidth = new float[cols];
		var rowHeight = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < count; i++)
		{
			NGUIMath.CalculateRelativeWidgetMinMax(children[i], out mins[i], out maxs[i]);
			Vector3 size = maxs[i] - mins[i];
			Vector3 scale = children[i].localScale;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], size.x * scale.x + padding.x * 2f);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], size.y * scale.y + padding.y * 2f);
		}

		float y = 0f;
		for (int row = 0; row < rows; row++)
		{
			float x = 0f;
			for (int col = 0; col < cols && row * cols + col < count; col++)
			{
				int i = row * cols + col;
				Transform t = children[i];
				Vector3 scale = t.localScale;
				Vector3 min = mins[i];
				Vector3 max = maxs[i];
				t.localPosition = new Vector3(x + padding.x - min.x * scale.x, -y - padding.y - max.y * scale.y, t.localPosition.z);
				x += colWidth[col];
			}
			y += rowHeight[row];
		}
	}
}
