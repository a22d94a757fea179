/*
 * Island selection window with a scrollable table of island rows, a description, and labels for
 * name, player count, island health and time left.
 */
using UnityEngine;

public class SelectIslandWindowHierarchy : MonoBehaviour
{
    public UITable IslandsTable;
    public UIScrollView IslandsScrollView;
    public UILabel Description;


    [Space(10)]
    public UILabel LabelName;
    public UILabel LabelPlayersCount;
    public UILabel LabelIslandHealth;
    public UILabel LabelTimeLeft;
}
