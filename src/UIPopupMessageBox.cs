/*
 * Shows short in-game messages one under another. Each message is a copy of the message label
 * template; it stays for lifetime seconds of unscaled time and then goes, and the ones left move
 * up. A message given the default (all-zero) colour keeps the template's colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPopupMessageBox : MonoBehaviour
{
    public UILabel messageTemplate;
    public float lifetime = 3f;
    public float lineHeight = 30f;

    private readonly List<UILabel> messages_ = new List<UILabel>();
    private readonly List<float> shownAt_ = new List<float>();

    private void Awake()
    {
        messageTemplate.gameObject.SetActive(false);
    }

    public void AddMessage(string text, Color color)
    {
        var go = Object.Instantiate(messageTemplate.gameObject);
        go.transform.SetParent(transform, false);
        go.SetActive(true);

        UILabel label = go.GetComponent<UILabel>();
        label.text = text;
        if (!color.Equals(default(Color)))
        {
            label.color = color;
        }

        messages_.Add(label);
        shownAt_.Add(Time.unscaledTime);
        Arrange();
    }

    private void Update()
    {
        if (messages_.Count > 0 && Time.unscaledTime - shownAt_[0] > lifetime)
        {
            Object.Destroy(messages_[0].gameObject);
            messages_.RemoveAt(0);
            shownAt_.RemoveAt(0);
            Arrange();
        }
    }

    private void Arrange()
    {
        for (int i = 0; i < messages_.Count; i++)
        {
            messages_[i].transform.localPosition = new Vector3(0f, -i * lineHeight, 0f);
        }
    }
}
