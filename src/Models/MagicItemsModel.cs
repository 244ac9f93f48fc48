using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>The player's boosters: how many of each (magic wand, all-in, hint), and unlimited use for a time.</summary>
[Serializable]
public class MagicItemsModel : DataModel
{
    public const string FileName = "MagicItems.save";

    /// <summary>Booster -> count; null until the player had any.</summary>
    [JsonProperty("magic_items", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<GameEnums.SymbolItems, uint> MagicItems;

    [JsonProperty("magic_items_unlim", NullValueHandling = NullValueHandling.Ignore)]
    public MagicItemsUnlimModel MagicItemsUnlim;

    public override bool CheckValid()
    {
        return MagicItems != null;
    }

    /// <summary>Unlimited boosters until a time (a subscription's or a reward's).</summary>
    [Serializable]
    public class MagicItemsUnlimModel
    {
        /// <summary>End of the unlimited use (UTC); DateTime.MinValue: none.</summary>
        [JsonProperty("until")]
        public DateTime Until = DateTime.MinValue;

        public bool IsActive(DateTime utcNow)
        {
            return utcNow < Until;
        }
    }
}
