// Stand-in for FormsControls.Base (package not served here): the marker the app's pages carry to
// ask for an animated page transition. Deliberately empty: nothing calls its members through the
// interface, and one page (BatchSettelmentView) implements none of them, which a non-empty
// interface would reject (netstandard2.0 has no default interface members). The console host
// does not animate page changes.
namespace FormsControls.Base
{
    /// <summary>
    /// A page that would be shown with a page transition animation.
    /// </summary>
    public interface IAnimationPage
    {
    }
}
