/*
 * References to the character creation window's labels, name input, submit button and skin toggle.
 */
using UnityEngine;

public class CreateCharacterWindowHierarchy : MonoBehaviour
{
    public UILabel message;
    public UILabel help;

    public UIInput input;
    public UIButton submit;

    public UILabel submitText;

    public UIToggle skinCell;
}
