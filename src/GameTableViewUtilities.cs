using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Seat layout helpers shared by the table's views. Seats are turned so that the board seat given as
/// the offset (the hero's seat) is shown at view position 0, at the bottom of the table.
/// </summary>
public static class GameTableViewUtilities
{
    private const float LAYOUT_RADIUS_X = 400f;
    private const float LAYOUT_RADIUS_Y = 250f;

    /// <summary>
    /// The view position of a board seat: (boardIndex - seatOffset) around a table of slotCount
    /// seats. Without a seat count the board index is returned.
    /// </summary>
    public static int BoardIndexToViewIndexTransform(int boardIndex, int seatOffset, TableSlotCount slotCount)
    {
        int count = (int)slotCount;
        if (count <= 0)
        {
            return boardIndex;
        }

        return ((boardIndex - seatOffset) % count + count) % count;
    }

    /// <summary>
    /// The board seat shown at a view position (the inverse of BoardIndexToViewIndexTransform).
    /// </summary>
    public static int ViewIndexToBoardIndexTransform(int viewIndex, int seatOffset, TableSlotCount slotCount)
    {
        int count = (int)slotCount;
        if (count <= 0)
        {
            return viewIndex;
        }

        return ((viewIndex + seatOffset) % count + count) % count;
    }

    /// <summary>
    /// Makes the seat positions for a seat count under parent, one child transform per seat, from the
    /// layout prefab for 2, 6 or 10 seats. The previous set is destroyed. A layout prefab holding
    /// fewer positions than seats (a blank one) gets its positions laid out on an ellipse.
    /// </summary>
    public static TransformSet CreateSlotTransforms(TransformSet currentTransformSet, TableSlotCount slotCount, TransformSet transformSet2,
        TransformSet transformSet6, TransformSet transformSet10, Transform parent)
    {
        if (currentTransformSet != null)
        {
            Object.Destroy(currentTransformSet.gameObject);
        }

        int count = (int)slotCount;
        TransformSet prefab = null;
        switch (slotCount)
        {
            case TableSlotCount.SLOTS2:
                prefab = transformSet2;
                break;
            case TableSlotCount.SLOTS6:
                prefab = transformSet6;
                break;
            case TableSlotCount.SLOTS10:
                prefab = transformSet10;
                break;
        }

        if (prefab != null && count > 0 && prefab.transform.childCount >= count)
        {
            GameObject copy = Object.Instantiate(prefab.gameObject, parent, false);
            copy.SetActive(true);
            TransformSet set = copy.GetComponent<TransformSet>();
            if (set.Transforms != null && set.Transforms.Length >= count)
            {
                return set;
            }

            Object.Destroy(copy);
        }

        return BuildSlotTransforms(prefab, count, parent);
    }

    /// <summary>
    /// A layout of count positions. Made of copies of the (blank) prefab, so that the positions are
    /// as blank as the prefab: asked for a component they lack, they get a blank one. Without a
    /// prefab, plain objects are used.
    /// </summary>
    private static TransformSet BuildSlotTransforms(TransformSet prefab, int count, Transform parent)
    {
        GameObject layout;
        bool prefabActive = prefab != null && prefab.gameObject.activeSelf;
        if (prefab != null)
        {
            // Copies of an inactive prefab stay asleep until they are made active.
            prefab.gameObject.SetActive(false);
            layout = Object.Instantiate(prefab.gameObject, parent, false);
        }
        else
        {
            layout = new GameObject("SlotTransforms" + count);
            layout.SetActive(false);
            layout.transform.SetParent(parent, false);
            layout.AddComponent<TransformSet>();
        }

        for (int i = 0; i < count; i++)
        {
            GameObject slot;
            if (prefab != null)
            {
                slot = Object.Instantiate(prefab.gameObject, layout.transform, false);
                Object.DestroyImmediate(slot.GetComponent<TransformSet>());
                slot.SetActive(true);
            }
            else
            {
                slot = new GameObject();
                slot.transform.SetParent(layout.transform, false);
            }

            slot.name = "Slot" + i;
            // Clockwise from the bottom of the table.
            double angle = -Math.PI / 2 - 2 * Math.PI * i / count;
            slot.transform.localPosition = new Vector3(LAYOUT_RADIUS_X * (float)Math.Cos(angle), LAYOUT_RADIUS_Y * (float)Math.Sin(angle), 0f);
        }

        if (prefab != null)
        {
            prefab.gameObject.SetActive(prefabActive);
        }

        TransformSet set = layout.GetComponent<TransformSet>();
        if (count > 0)
        {
            layout.SetActive(true);
        }

        if (set.Transforms == null || set.Transforms.Length != count)
        {
            set.Transforms = new RectTransform[count];
            for (int i = 0; i < count; i++)
            {
                set.Transforms[i] = layout.transform.GetChild(i) as RectTransform;
            }
        }

        return set;
    }
}
