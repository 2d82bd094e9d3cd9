/*
 * Builds stacks of images from a count per id. Each id is repeated by its count into a flat list,
 * then images are laid out in rows: row i holds _columnsInRows[i] columns, and each column holds
 * up to _maxInColumn images. Sprites come from _stackObjectList by id. Filling stops when the list
 * runs out or _maxElemnts is reached, where zero or below means no cap. Rows are created on top of
 * any existing ones, so ClearStacks, which destroys the rows with their columns and images, is
 * needed before a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StackImageController : MonoBehaviour
{
    [Serializable]
    public struct StackObject
    {
        public string Id;
        public Sprite Sprite;
    }

    [SerializeField]
    private List<StackObject> _stackObjectList;

    [SerializeField]
    private int _maxInColumn;

    [SerializeField]
    private float _columnSpacing;

    [SerializeField]
    private bool _reverseColumnOrder;

    [SerializeField]
    private int[] _columnsInRows;

    [SerializeField]
    private float _rowSpacing;

    [SerializeField]
    private bool _reverseRowOrder;

    [SerializeField]
    private Image _imagePrefab = null;

    [SerializeField]
    private int _maxElemnts = -1;

    private List<GameObject> rows = new List<GameObject>();

    public void CreateStacks(Dictionary<string, int> imagesCount)
    {
        // No image to show leaves the container untouched.
        if (!imagesCount.Values.Any(x => x > 0))
            return;

        //наполнить заранее
        int createdElements = 0;
        // For example, {"a":2,"b":1} gives ["a","a","b"], in the dictionary's enumeration order.
        List<string> keys = GetImagesCountIdList(imagesCount);

        float containerHeight = 0;

        for (int i = 0; i < _columnsInRows.Length; i++)
        {
            GameObject row = CreateRow();
            row.transform.SetParent(transform, false);
            rows.Add(row);

            if (_reverseRowOrder)
            {
                // With reversed row order each new row becomes the first sibling, so the last row
                // built appears first.
                row.transform.SetAsFirstSibling();
            }

            for (int j = 0; j < _columnsInRows[i]; j++)
            {
                GameObject col = CreateColumn();
                col.transform.SetParent(row.transform, false);

                if (_reverseColumnOrder)
                {
                    col.transform.SetAsFirstSibling();
                }

                col.transform.SetAsFirstSibling();

                for (int k = 0; k < _maxInColumn; k++)
                {
                    Image stackImage = Instantiate(_imagePrefab);

                    // Find returns a default StackObject with a null Sprite when no entry has the
                    // id.
                    stackImage.sprite = _stackObjectList.Find(x => x.Id == keys[createdElements]).Sprite;
                    // Sizes the image to its sprite, and the height calculation below reads that
                    // size.
                    stackImage.SetNativeSize();
                    stackImage.transform.SetParent(col.transform, false);

                    createdElements++;

                    // For example, 5 keys with _maxElemnts 3 stop after the third image.
                    if (createdElements >= keys.Count || (_maxElemnts > 0 && createdElements >= _maxElemnts))
                    {
                        LayoutElement rowLayoutElement = row.AddComponent<LayoutElement>();

                        // Sized for a full column: 4 images of height 50 with spacing 10 give 4*50
                        // + 3*10 = 230. Only the row where filling stops gets this element.
                        rowLayoutElement.preferredHeight = stackImage.preferredHeight * _maxInColumn + (_columnSpacing * (_maxInColumn - 1));

                        return;
                    }
                }
            }

            containerHeight = Math.Max(row.GetComponent<RectTransform>().rect.height, containerHeight);
        }
    }

    public void ClearStacks()
    {
        foreach (GameObject imageObject in rows)
        {
            Destroy(imageObject);
        }

        rows.Clear();
    }

    private List<string> GetImagesCountIdList(Dictionary<string, int> imagesCount)
    {
        List<string> keys = new List<string>();

        foreach (var image in imagesCount)
        {
            for (int i = 0; i < image.Value; i++)
            {
                keys.Add(image.Key);
            }
        }

        return keys;
    }

    private GameObject CreateColumn()
    {
        // Columns stack images top-down with _columnSpacing between them and keep each image's own
        // size.
        GameObject col = new GameObject();
        col.name = "Column";
        col.AddComponent<RectTransform>();
        VerticalLayoutGroup layoutGroup = col.AddComponent<VerticalLayoutGroup>();
        layoutGroup.childAlignment = TextAnchor.UpperCenter;
        layoutGroup.childForceExpandHeight = false;
        layoutGroup.childForceExpandWidth = false;
        layoutGroup.spacing = _columnSpacing;

        return col;
    }

    private GameObject CreateRow()
    {
        GameObject row = new GameObject();
        row.name = "Row";
        RectTransform rect = row.AddComponent<RectTransform>();
        // The -1 Y scale mirrors the row, so its upper-aligned columns show from the bottom edge
        // upward.
        rect.localScale = new Vector3(1, -1, 1);

        HorizontalLayoutGroup layoutGroup = row.AddComponent<HorizontalLayoutGroup>();
        layoutGroup.childAlignment = TextAnchor.UpperCenter;
        layoutGroup.childForceExpandHeight = false;
        layoutGroup.childForceExpandWidth = false;
        layoutGroup.spacing = _rowSpacing;

        return row;
    }
}
