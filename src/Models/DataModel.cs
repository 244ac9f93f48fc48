using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Base of the models the game keeps: each is read from the game server (a db_* method), from its save
/// (BinaryFormatter, RuntimeGameConfig) or from the streaming-assets JSON of the same name.
/// A model from the server carries the version the server's versions list (db_versions) gave for it, and when it
/// was received; the next sync fetches it again only when the server's version is newer than that.
/// </summary>
[Serializable]
public abstract class DataModel
{
    /// <summary>The server's version of this content (VersionsModel); 0 while unknown.</summary>
    [JsonProperty("version")]
    public long Version;

    /// <summary>When this copy was received from the server (UTC); DateTime.MinValue if it never was.</summary>
    [JsonProperty("timestamp")]
    public DateTime Timestamp = DateTime.MinValue;

    /// <summary>True when the model holds its data (a broken or empty answer is not kept nor saved).</summary>
    public virtual bool CheckValid()
    {
        return true;
    }

    /// <summary>
    /// True for the content the first screens are built from: the sync waits for it before it reports done.
    /// It depends on the kind of model only, so the old and the new copy always answer the same.
    /// </summary>
    public virtual bool NeedWaiting()
    {
        return false;
    }

    /// <summary>True when the server's version for this content is newer than the one held.</summary>
    public bool NeedUpdate(long serverVersion)
    {
        return serverVersion > Version;
    }

    /// <summary>
    /// Stamps a copy just received from the server with the server's version for it and the time of receipt.
    /// When the server gave no version (0), the copy continues the previous one and keeps its version.
    /// </summary>
    public void SetTimestamp(DataModel previous, long serverVersion)
    {
        if (serverVersion > 0)
        {
            Version = serverVersion;
        }
        else if (previous != null)
        {
            Version = previous.Version;
        }

        Timestamp = DateTime.UtcNow;
    }

    /// <summary>
    /// Compares the version held with the saved versions list. A copy stamped newer than the list is out of step
    /// with it (the list came from an older save or the defaults, or the server went back): its stamp is cleared so
    /// that the next sync fetches it again. The data itself is kept, so an offline start still has it.
    /// </summary>
    public void CheckVersion(VersionsModel versions)
    {
        if (versions == null || !versions.CheckValid())
        {
            return;
        }

        if (Version > GetVersion(versions))
        {
            Version = 0;
        }
    }

    /// <summary>This model's entry in the versions list; 0 for models the server does not send.</summary>
    protected virtual long GetVersion(VersionsModel versions)
    {
        return 0;
    }

    /// <summary>Drops the entries an answer left empty (an entry that failed to parse is read as null).</summary>
    protected static void RemoveNullValues<TKey, TValue>(Dictionary<TKey, TValue> items)
        where TValue : class
    {
        if (items == null)
        {
            return;
        }

        foreach (var key in items.Where(i => i.Value == null).Select(i => i.Key).ToList())
        {
            items.Remove(key);
        }
    }
}
