using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Briralix.Ixvatec.Management.GameConfig
{
    /// <summary>
    /// Summary of the pictures the player has started (kept in ProgressImagesModel): picture key -> progress.
    /// A picture is "worked on" when it has an entry, completed when the entry says so.
    /// </summary>
    [Serializable]
    public class ProgressImagesGlobalModel
    {
        [JsonProperty("images")]
        public Dictionary<string, SavedImageModel> Images = new Dictionary<string, SavedImageModel>();

        [Serializable]
        public class SavedImageModel
        {
            /// <summary>Last change, in DateTime ticks (UTC).</summary>
            [JsonProperty("timestamp")]
            public long Timestamp;

            /// <summary>Part of the picture coloured, 0..1.</summary>
            [JsonProperty("progress")]
            public float Progress;

            [JsonProperty("completed")]
            public bool Completed;

            public SavedImageModel()
            {
            }

            /// <summary>The summary of a picture's own save.</summary>
            public SavedImageModel(ProgressImagesLocalModel.SavedImageModel image)
            {
                if (image != null)
                {
                    Timestamp = image.Timestamp;
                    Progress = image.Progress;
                    Completed = image.Completed;
                }
            }
        }
    }
}
