// Names of the prefabs that the installers load from Resources (GameObjectsNamesEnum.X.AsString()).
namespace Briralix.Extensions
{
    public enum GameObjectsNamesEnum
    {
        UIGdprWindow = 0,
        UIPremiumImageBanner = 1,
        UISubscriptionResultBanner = 2,
        UIBusterAddMenu = 3,
        UIAllInDialog = 4
    }
}
