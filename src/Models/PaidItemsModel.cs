using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>The store products the banners offer (db_paid_items), by product id (a GameEnums.PaymentKeys name).</summary>
[Serializable]
public class PaidItemsModel : DataModel
{
    public const string FileName = "PaidItems.save";

    /// <summary>
    /// Product id -> product. Keyed by the id's text so that a product this build does not know does not spoil the
    /// whole list.
    /// </summary>
    [JsonProperty("items")]
    public Dictionary<string, PaidItemModel> Items = new Dictionary<string, PaidItemModel>();

    /// <summary>The product of a key; null when the server offers none.</summary>
    public PaidItemModel GetItem(GameEnums.PaymentKeys key)
    {
        if (key == GameEnums.PaymentKeys.none || Items == null)
        {
            return null;
        }

        PaidItemModel item;
        return Items.TryGetValue(key.ToString(), out item) ? item : null;
    }

    public override bool CheckValid()
    {
        return Items != null && Items.Count > 0;
    }

    public override bool NeedWaiting()
    {
        return true;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.PaidItems;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        RemoveNullValues(Items);
    }
}
