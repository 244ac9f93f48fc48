using System;
using Briralix.Ixvatec.Management.GameConfig;
using Newtonsoft.Json;

/// <summary>
/// The player's progress over all pictures (ProgressImages.save): a summary per picture started. Each picture's own
/// progress (the regions coloured) is saved on its own under the progress folder (ProgressImagesLocalModel).
/// </summary>
[Serializable]
public class ProgressImagesModel : DataModel
{
    public const string FileName = "ProgressImages.save";

    [JsonProperty("progress_images_global")]
    public ProgressImagesGlobalModel ProgressImagesGlobal = new ProgressImagesGlobalModel();

    public override bool CheckValid()
    {
        return ProgressImagesGlobal != null;
    }
}
