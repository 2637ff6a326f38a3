// Stand-in for Rg.Plugins.Popup (package not served here): the positions a popup animation
// moves from and to. Data only: nothing is animated in the console host.
namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// Where a popup enters from (PositionIn) or leaves to (PositionOut).
    /// </summary>
    public enum MoveAnimationOptions
    {
        Center,
        Top,
        Bottom
    }
}
