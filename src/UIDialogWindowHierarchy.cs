/*
 * References to the dialog's message label and its OK and cancel buttons with their labels.
 */
using UnityEngine;

public class UIDialogWindowHierarchy : MonoBehaviour
{
    public UILabel message;

    public UILabel okButtonMessage;
    public UIButton okButton;

    public UILabel cancelButtonMessage;
    public UIButton cancelButton;
}
