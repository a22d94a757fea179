/*
 * Holds the message label of the not-available subwindow.
 */
using UnityEngine;

public class NotAvailableSubwindowHierarchy : MonoBehaviour
{
    public UILabel message;
}
