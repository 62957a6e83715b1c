/*
 * Serializable pair of an integer list and a string timestamp; the struct's default value leaves
 * list null.
 */
using System.Collections.Generic;
[System.Serializable]
public struct TimestampList
{
    public List<int> list;
    public string timestamp;
}
