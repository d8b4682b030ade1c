/*
 * Holds one cloud save: in-game time, revision and a timestamp fixed at construction, plus a
 * payload and a JSON dictionary attached afterwards through setters that can be chained.
 */
using System.Collections.Generic;
using System;

public class CloudSaveMetaData
{
    public readonly int inGameTime;
    public readonly int revision;
    public readonly DateTime date;
    public byte[] gameData;
    public Dictionary<string, object> json;

    public CloudSaveMetaData(int inGameTime, int revision)
    {
        this.inGameTime = inGameTime;
        this.revision = revision;
        // Local clock time at the moment the object is built, so a save made now is stamped with
        // the time of the request.
        this.date = DateTime.Now;
    }

    public CloudSaveMetaData(int inGameTime, int revision, DateTime data)
    {
        this.inGameTime = inGameTime;
        this.revision = revision;
        this.date = data;
    }

    /// <summary>
    /// Returns this, so it can follow a constructor, as in new CloudSaveMetaData(1,
    /// 1).SetGameData(bytes).
    /// </summary>
    public CloudSaveMetaData SetGameData(byte[] gameData)
    {
        this.gameData = gameData;
        return this;
    }

    public CloudSaveMetaData SetJSON(Dictionary<string, object> json) 
    {
        this.json = json;
        return this;
    }
}
