using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>One category of the picture library: its pictures (keys of ImagesModel.Images) and how it is shown.</summary>
[Serializable]
public class CategoryModel
{
    /// <summary>Title per language ("en" -> "Animals").</summary>
    [JsonProperty("title")]
    public Dictionary<string, string> Title = new Dictionary<string, string>();

    /// <summary>Higher first.</summary>
    [JsonProperty("priority")]
    public int Priority;

    /// <summary>Keys of the pictures in this category, in the server's order.</summary>
    [JsonProperty("items")]
    public List<string> Items = new List<string>();

    /// <summary>HTML colour of the category ("#RRGGBB" or "#RRGGBBAA").</summary>
    [JsonProperty("color")]
    public string HtmlColor;

    /// <summary>The category's colour; clear when none is set or it does not parse.</summary>
    [JsonIgnore]
    public Color GetColor
    {
        get
        {
            Color color;
            return ColorUtility.TryParseHtmlString(HtmlColor, out color) ? color : Color.clear;
        }
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        if (Items == null)
        {
            Items = new List<string>();
        }

        if (Title == null)
        {
            Title = new Dictionary<string, string>();
        }
    }
}
