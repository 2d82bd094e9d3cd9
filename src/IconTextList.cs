using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A column of prize lines; each line is named after its prize type and shows its value in the
/// colour given.
/// </summary>
public class IconTextList : MonoBehaviour
{
    public class Element
    {
        public string Type;
        public string Value;
    }

    private readonly List<GameObject> _lines = new List<GameObject>();

    public void SetElements(List<Element> elements, Color color)
    {
        foreach (GameObject line in _lines)
        {
            Destroy(line);
        }
        _lines.Clear();

        foreach (Element element in elements)
        {
            GameObject line = new GameObject(element.Type);
            line.transform.SetParent(transform, false);

            Text text = line.AddComponent<Text>();
            text.text = element.Value;
            text.color = color;

            _lines.Add(line);
        }
    }
}
