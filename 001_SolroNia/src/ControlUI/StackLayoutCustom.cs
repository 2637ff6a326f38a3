using System;
using Xamarin.Forms;

namespace SolroNia.ControlUI
{
    /// <summary>
    /// A stack of the floor plan (a waiting table) that carries its table (ObjectParameter) and
    /// raises Tapped on a tap. TappedHolding is the long press, which Xamarin.Forms has no gesture
    /// for; a platform renderer raises it.
    /// </summary>
    public class StackLayoutCustom : StackLayout
    {
        public object ObjectParameter { get; set; }

        public event EventHandler Tapped;

        public event EventHandler TappedHolding;

        public StackLayoutCustom()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Tapped?.Invoke(this, e);
            GestureRecognizers.Add(tap);
        }
    }
}
