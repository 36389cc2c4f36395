/*
 * Inspector button that reorders this transform's children by ascending local x and can rename
 * them. Time keeps the first decimal number found in each old name and Index uses the new
 * position, both placed after namePrefix.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class SortChildTransform : MonoBehaviour
{
    public enum RenameMethod
    {
        None = 0,
        Time = 1,
        Index = 2,
    }

    public RenameMethod renameMethod = RenameMethod.None;
    public string namePrefix;

    [BitStrap.Button]
    public void Sort()
    {
        // Matches digits, a dot and digits, so "12:3.75" yields "3.75". A name with no such number
        // is renamed to the prefix alone.
        Regex regex = new Regex("\\d+\\.\\d+");

        // Children are copied out first because SetAsLastSibling below changes their indices.
        Transform[] childs = new Transform[transform.childCount];
        for (int i = 0; i<transform.childCount; i++)
        {
            childs[i] = transform.GetChild(i);
        }

        // Array.Sort isn't stable, so children with equal x may come out in either order.
        Array.Sort(childs, delegate (Transform a, Transform b) {
            return a.localPosition.x.CompareTo(b.localPosition.x);
        });

        string prefix;
        if (string.IsNullOrEmpty(namePrefix))
        {
            prefix = string.Empty;
        }
        else
        {
            prefix = namePrefix;
        }

        for (int i=0; i<childs.Length; i++)
        {
            // Sending each child to the end in sorted order leaves the sibling order matching the
            // sorted array.
            childs[i].SetAsLastSibling();

            if(renameMethod == RenameMethod.Time)
            {
                childs[i].name = prefix + regex.Match(childs[i].name).Value;
            }
            else if(renameMethod == RenameMethod.Index)
            {
                childs[i].name = prefix + i;
            }
        }
    }
}
