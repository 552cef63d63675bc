/*
 * Stand-in for LethalConfig, the in-game config menu that runs inside the game process. It keeps
 * the icon a mod hands it; the two namespaces exist because the plugin imports them.
 */
using UnityEngine;

namespace LethalConfig
{
    public static class LethalConfigManager
    {
        /// <summary>The icon last handed over, shown beside the mod's entries in the menu.</summary>
        public static Sprite ModIcon { get; private set; }

        public static void SetModIcon(Sprite sprite) => ModIcon = sprite;
    }
}

namespace LethalConfig.ConfigItems
{
    public abstract class BaseConfigItem
    {
    }
}

namespace LethalConfig.ConfigItems.Options
{
    public abstract class BaseOptions
    {
    }
}
