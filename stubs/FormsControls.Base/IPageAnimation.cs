// Stand-in for FormsControls.Base (package not served here): the type of the app's
// PageAnimation properties. Data only; nothing is animated in the console host.
namespace FormsControls.Base
{
    /// <summary>
    /// A page transition animation.
    /// </summary>
    public interface IPageAnimation
    {
        AnimationDuration Duration { get; set; }

        AnimationSubtype Subtype { get; set; }
    }
}
