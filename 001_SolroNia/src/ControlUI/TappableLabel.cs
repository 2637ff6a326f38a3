using System;
using Xamarin.Forms;

namespace SolroNia.ControlUI
{
    /// <summary>
    /// A label of the floor plan that carries its table (ObjectParameter) and raises Tapped on a
    /// tap. TappedHolding is the long press, which Xamarin.Forms has no gesture for; a platform
    /// renderer raises it.
    /// </summary>
    public class TappableLabel : Label
    {
        public object ObjectParameter { get; set; }

        public event EventHandler Tapped;

        public event EventHandler TappedHolding;

        public TappableLabel()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Tapped?.Invoke(this, e);
            GestureRecognizers.Add(tap);
        }
    }
}
