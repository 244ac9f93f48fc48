/*
 * Holds the picture-library categories read from JSON. After deserializing, null entries are
 * removed, so a GetItem lookup returns a usable category or null. CheckValid rejects an empty map,
 * and GetVersion picks the categories entry of the versions list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>The categories of the picture library (db_categories), by key.</summary>
[Serializable]
public class CategoriesModel : DataModel
{
    public const string FileName = "Categories.save";

    [JsonProperty("categories")]
    public Dictionary<string, CategoryModel> Categories = new Dictionary<string, CategoryModel>();

    public CategoryModel GetItem(string key)
    {
        // This check comes before TryGetValue because TryGetValue throws on a null key.
        if (string.IsNullOrEmpty(key) || Categories == null)
        {
            return null;
        }

        CategoryModel category;
        return Categories.TryGetValue(key, out category) ? category : null;
    }

    public override bool CheckValid()
    {
        return Categories != null && Categories.Count > 0;
    }

    public override bool NeedWaiting()
    {
        // Categories are content the sync waits for.
        return true;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.Categories;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        RemoveNullValues(Categories);
    }
}
