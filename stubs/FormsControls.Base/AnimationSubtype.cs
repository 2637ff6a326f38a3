// Stand-in for FormsControls.Base (package not served here): the direction variant of a
// transition; the app only uses the default one.
namespace FormsControls.Base
{
    public enum AnimationSubtype
    {
        Default
    }
}
