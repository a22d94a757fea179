/*
 * Common base of the entries of scrolled lists (recipe library, island selection).
 */
using UnityEngine;

public class ScrollButtonBaseHierarchy : MonoBehaviour
{
}
