namespace Nacktmull.Core
{
    /// <summary>
    /// Render layer flags: player one's camera sees bit 1, player two's bit 2, the minimap bit 4.
    /// </summary>
    public static class DefaultLayers
    {
        public const uint Game = 3;
        public const uint MiniMap = 4;
    }
}
