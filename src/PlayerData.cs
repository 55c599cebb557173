/*
 * Serializable snapshot of Player's three persisted fields, filled by the constructor and written
 * and read by SaveSystem.
 */
using System;
using UnityEngine;
[System.Serializable]
public class PlayerData
{
    public string Version_Launcher;
    public bool New_Launcher;
    public string Initial_Path;

    public PlayerData(Player player)
    {
        Version_Launcher = player.Version_Launcher;
        New_Launcher = player.New_Launcher;
        Initial_Path = player.Initial_Path;
    }
}
