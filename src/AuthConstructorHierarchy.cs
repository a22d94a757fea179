/*
 * Holds inspector-assigned references to the title label, grid and panels of an NGUI layout, and
 * has no behaviour of its own.
 */
using UnityEngine;

public class AuthConstructorHierarchy : MonoBehaviour {

    public UILabel title;
    public UIGrid grid;
    public GameObject buttonPanel;
    public GameObject inputPanel;
    public GameObject labelPanel;
    public GameObject togglePanel;
    public GameObject conentPanel;
}
