using System;
using Newtonsoft.Json;

/// <summary>How the server presents one store product (an entry of PaidItemsModel.Items) on the paid banners.</summary>
[Serializable]
public class PaidItemModel
{
    /// <summary>Title shown as is; when empty, the text of Localization is shown.</summary>
    [JsonProperty("title")]
    public string Title;

    /// <summary>Price text shown on the banner ("$4.99 / week").</summary>
    [JsonProperty("price")]
    public string Price;

    /// <summary>Localisation key of the title.</summary>
    [JsonProperty("localization")]
    public string Localization;
}
