/*
 * References to the storage window's backpack table, storage table and description label.
 */
using UnityEngine;

public class StorageWindowHierarchy : MonoBehaviour
{
    public UITable BackpackContentsTable;
    public UITable StorageContentsTable;
    public UILabel DescriptionLabel;
}
