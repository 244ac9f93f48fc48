using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Briralix.Ixvatec.Management.GameConfig
{
    /// <summary>
    /// The progress of one picture, saved on its own (RuntimeGameConfig.SaveProgressImage: "&lt;picture key&gt;.save"
    /// under the progress folder) as a SavedImageModel.
    /// </summary>
    [Serializable]
    public class ProgressImagesLocalModel
    {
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

            /// <summary>Seconds spent colouring.</summary>
            [JsonProperty("time")]
            public float Time;

            /// <summary>Regions coloured, in order: region index -> the point tapped (x, y, z).</summary>
            [JsonProperty("mask")]
            public Dictionary<int, float[]> Mask = new Dictionary<int, float[]>();
        }
    }
}
