/*
 * Flushes PlayerPrefs to disk through one shared call.
 */
using UnityEngine;

public static class PlayerPrefsSave
{
    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
