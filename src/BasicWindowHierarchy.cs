using MagicCraft.GUI;
using UnityEngine;

public class BasicWindowHierarchy : MonoBehaviour
{

    public UIPanel panel;

    public UIWidget container;

    public UIWidget closeButtonWidget;
    public UIEventTrigger closeButton;

    public UISprite backbround;

    public DropSurfaceUI dropSurface;

    public EnvelopContent envelopContent;
#if UNITY_EDITOR
    public void Update()
    {
        panel.gameObject.name = transform.name + " panel";
    }
#endif

}
