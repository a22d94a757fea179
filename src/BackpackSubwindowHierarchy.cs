/*
 * References to the backpack subwindow's table, scroll view and labels.
 */
using UnityEngine;

public class BackpackSubwindowHierarchy : MonoBehaviour
{
    public UITable ContentsTable;
    public UIScrollView ScrollView;
    public UILabel DescriptionLabel;
    public UILabel BackpackTitle;
}
