// Stand-in for FormsControls.Base (package not served here): transition lengths the app picks.
// The values are milliseconds; Zero, NoTime and None all mean no animation.
namespace FormsControls.Base
{
    public enum AnimationDuration
    {
        Zero = 0,
        NoTime = 0,
        None = 0,
        Short = 200,
        Default = 400
    }
}
