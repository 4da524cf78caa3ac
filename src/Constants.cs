/*
 * Shared float constants named for the durations of level scrolling and of the shield and
 * collision effects.
 */
namespace IGUtils
{
    public static class Constants
    {
        public const float LEVELS_SCROLL_DURATION = 1.0f;
        public const float SHIELD_SCALE_DURATION = 0.1f;
        public const float SHIELD_SHOW_DURATION = 0.1f;
        public const float COLLISION_EXPLOSIION_DURATION = 0.5f;
    }
}
