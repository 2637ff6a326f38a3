// Stand-in for FormsControls.Base (package not served here): the slide transition the app's
// pages return from PageAnimation. Data only; nothing is animated in the console host.
namespace FormsControls.Base
{
    /// <summary>
    /// A page transition that slides the new page in.
    /// </summary>
    public class SlidePageAnimation : IPageAnimation
    {
        public AnimationDuration Duration { get; set; }

        public AnimationSubtype Subtype { get; set; }
    }
}
