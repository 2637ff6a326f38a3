// Stands in for Xamarin.Forms.Platform.Android (the Forms platform for Android) as far as the
// renderers use it: renderer base classes with element wiring, the focus bridge between the
// native view and the Forms element, the entry's text path (native text <-> Entry.Text), image
// source handlers, Forms.Init's part (the renderers' context, ExportRenderer registration) and
// the platform's creating of a renderer for an element.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using AActivity = Android.App.Activity;
using ABitmap = Android.Graphics.Bitmap;
using AContext = Android.Content.Context;
using AEditText = Android.Widget.EditText;
using AInputTypes = Android.Text.InputTypes;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using ICharSequence = Java.Lang.ICharSequence;
using IEditable = Android.Text.IEditable;
using ITextWatcher = Android.Text.ITextWatcher;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    /// <summary>
    /// Forms.Init's part for the renderers: the activity becomes the context of renderers made
    /// with their parameterless constructors, and the renderers its package exports are
    /// registered.
    /// </summary>
    public static class Forms
    {
        public static AContext Context { get; private set; }

        public static void Init(AActivity activity)
        {
            Context = activity;
            Registrar.RegisterRenderers(activity.Resources.Package.GetCustomAttributes<ExportRendererAttribute>().ToArray());
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        /// <summary>
        /// Creates the renderer registered for the element's type and hands it the element, as
        /// the platform does for each element it shows (null: none registered).
        /// </summary>
        public static IVisualElementRenderer CreateRenderer(VisualElement element)
        {
            IVisualElementRenderer renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element);
            renderer?.SetElement(element);
            return renderer;
        }
    }

    /// <summary>
    /// Renders one element: SetElement forwards the element's property changes and focus
    /// requests and reports the change through OnElementChanged.
    /// </summary>
    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer() : base(Forms.Context)
        {
        }

        public TElement Element { get; private set; }

        protected bool AutoPackage { get; set; } = true;

        VisualElement IVisualElementRenderer.Element
        {
            get { return Element; }
        }

        AView IVisualElementRenderer.View
        {
            get { return this; }
        }

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            SetElement((TElement)element);
        }

        public void SetElement(TElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
                oldElement.FocusChangeRequested -= OnFocusChangeRequested;
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                element.FocusChangeRequested += OnFocusChangeRequested;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        internal virtual void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
        }
    }

    /// <summary>
    /// Renders a view on a native control: native focus changes set the element's IsFocused
    /// (which raises Focused / Unfocused), and the element's Focus() / Unfocus() focus or
    /// unfocus the control.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
            control.FocusChanged += hasFocus => ((IElementController)Element)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, hasFocus);
        }

        internal override void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            if (Control == null)
            {
                return;
            }
            if (e.Focus)
            {
                e.Result = Control.RequestFocus();
            }
            else
            {
                Control.ClearFocus();
                e.Result = true;
            }
        }
    }

    public class FormsEditText : AEditText
    {
        public FormsEditText(AContext context) : base(context)
        {
        }
    }

    /// <summary>
    /// Renders an Entry on a FormsEditText, watching its text: native text goes to Entry.Text;
    /// Entry.Text goes to the native text where the two differ. The input type follows
    /// Entry.Keyboard.
    /// </summary>
    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>, ITextWatcher
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }
            if (Control == null)
            {
                var editText = new FormsEditText(Context);
                SetNativeControl(editText);
                editText.AddTextChangedListener(this);
            }
            Control.Text = e.NewElement.Text;
            Control.InputType = e.NewElement.Keyboard.ToInputType();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control.Text != (Element.Text ?? ""))
            {
                Control.Text = Element.Text;
            }
            base.OnElementPropertyChanged(sender, e);
        }

        void ITextWatcher.AfterTextChanged(IEditable s)
        {
        }

        void ITextWatcher.BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        void ITextWatcher.OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            if (string.IsNullOrEmpty(Element.Text) && s.ToString().Length == 0)
            {
                return;
            }
            ((IElementController)Element).SetValueFromRenderer(Entry.TextProperty, s.ToString());
        }
    }

    public static class KeyboardExtensions
    {
        public static AInputTypes ToInputType(this Keyboard self)
        {
            if (self == Keyboard.Numeric)
            {
                return AInputTypes.ClassNumber | AInputTypes.NumberFlagDecimal | AInputTypes.NumberFlagSigned;
            }
            return AInputTypes.ClassText;
        }
    }

    public static class ContextExtensions
    {
        public static AActivity GetActivity(this AContext self)
        {
            return self as AActivity;
        }
    }

    public interface IImageSourceHandler : IRegisterable
    {
        Task<ABitmap> LoadImageAsync(ImageSource imagesource, AContext context, CancellationToken cancelationToken = default(CancellationToken));
    }

    /// <summary>
    /// Loads a file image. Android looks the name up among the app's drawables first; the
    /// packages here have none, so the name is a file path.
    /// </summary>
    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<ABitmap> LoadImageAsync(ImageSource imagesource, AContext context, CancellationToken cancelationToken = default(CancellationToken))
        {
            string file = ((FileImageSource)imagesource).File;
            return Task.FromResult(File.Exists(file) ? ABitmap.Decode(File.ReadAllBytes(file)) : null);
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public Task<ABitmap> LoadImageAsync(ImageSource imagesource, AContext context, CancellationToken cancelationToken = default(CancellationToken))
        {
            return StreamDecoder.DecodeAsync((IStreamImageSource)imagesource, cancelationToken);
        }
    }

    /// <summary>Loads a URI image (through UriImageSource's download and cache).</summary>
    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public Task<ABitmap> LoadImageAsync(ImageSource imagesource, AContext context, CancellationToken cancelationToken = default(CancellationToken))
        {
            return StreamDecoder.DecodeAsync((IStreamImageSource)imagesource, cancelationToken);
        }
    }

    internal static class StreamDecoder
    {
        internal static async Task<ABitmap> DecodeAsync(IStreamImageSource source, CancellationToken cancellationToken)
        {
            using (Stream stream = await source.GetStreamAsync(cancellationToken))
            {
                if (stream == null)
                {
                    return null;
                }
                var data = new MemoryStream();
                await stream.CopyToAsync(data);
                return ABitmap.Decode(data.ToArray());
            }
        }
    }
}
