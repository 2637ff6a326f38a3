// Stand-in for SignaturePad.Forms (package not served here): the view a customer signs on after
// a card payment. It keeps the strokes drawn on it (the host draws through AddStroke, standing in
// for touch input), tells the app when a stroke ends, and renders the strokes, black on white,
// into a PNG the app sends to the POS server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// A surface that records a signature as strokes (lists of points in view coordinates).
    /// </summary>
    public class SignaturePadView : ContentView
    {
        private const int MaxImageSide = 4096;

        private readonly object gate = new object();
        private readonly List<Point[]> strokes = new List<Point[]>();

        /// <summary>
        /// Raised after a stroke was added.
        /// </summary>
        public event EventHandler StrokeCompleted;

        /// <summary>
        /// True while nothing is drawn.
        /// </summary>
        public bool IsBlank
        {
            get
            {
                lock (gate)
                {
                    return strokes.Count == 0;
                }
            }
        }

        /// <summary>
        /// Adds one stroke (the points a finger passed through, in order) and raises
        /// <see cref="StrokeCompleted"/>. Called by the platform, here the host; a stroke without
        /// points is ignored.
        /// </summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }

            Point[] stroke = points.ToArray();
            if (stroke.Length == 0)
            {
                return;
            }

            bool wasBlank;
            lock (gate)
            {
                wasBlank = strokes.Count == 0;
                strokes.Add(stroke);
            }

            if (wasBlank)
            {
                OnPropertyChanged(nameof(IsBlank));
            }

            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes every stroke.
        /// </summary>
        public void Clear()
        {
            bool hadStrokes;
            lock (gate)
            {
                hadStrokes = strokes.Count > 0;
                strokes.Clear();
            }

            if (hadStrokes)
            {
                OnPropertyChanged(nameof(IsBlank));
            }
        }

        /// <summary>
        /// The signature as an image: a MemoryStream positioned at 0 holding a grayscale PNG, white
        /// where nothing is drawn and black along the strokes. The image has the view's size once
        /// it is laid out, otherwise the extent of the strokes (1 x 1 when blank).
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            Point[][] drawn;
            lock (gate)
            {
                drawn = strokes.ToArray();
            }

            int width;
            int height;
            if (Width > 0 && Height > 0)
            {
                width = (int)Math.Ceiling(Width);
                height = (int)Math.Ceiling(Height);
            }
            else
            {
                IEnumerable<Point> all = drawn.SelectMany(stroke => stroke);
                width = drawn.Length == 0 ? 1 : (int)Math.Ceiling(all.Max(point => point.X)) + 2;
                height = drawn.Length == 0 ? 1 : (int)Math.Ceiling(all.Max(point => point.Y)) + 2;
            }

            width = Math.Max(1, Math.Min(MaxImageSide, width));
            height = Math.Max(1, Math.Min(MaxImageSide, height));

            byte[] pixels = Render(drawn, width, height);
            var stream = new MemoryStream();
            PngWriter.WriteGrayscale(stream, width, height, pixels);
            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }

        private static byte[] Render(Point[][] drawn, int width, int height)
        {
            var pixels = new byte[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = 255;
            }

            foreach (Point[] stroke in drawn)
            {
                for (int i = 0; i < stroke.Length; i++)
                {
                    Point from = stroke[i];
                    Point to = i + 1 < stroke.Length ? stroke[i + 1] : stroke[i];
                    DrawLine(pixels, width, height, from, to);
                }
            }

            return pixels;
        }

        // Bresenham's line with a 3 x 3 pen.
        private static void DrawLine(byte[] pixels, int width, int height, Point from, Point to)
        {
            int x0 = (int)Math.Round(from.X);
            int y0 = (int)Math.Round(from.Y);
            int x1 = (int)Math.Round(to.X);
            int y1 = (int)Math.Round(to.Y);
            int dx = Math.Abs(x1 - x0);
            int dy = -Math.Abs(y1 - y0);
            int stepX = x0 < x1 ? 1 : -1;
            int stepY = y0 < y1 ? 1 : -1;
            int error = dx + dy;
            while (true)
            {
                Plot(pixels, width, height, x0, y0);
                if (x0 == x1 && y0 == y1)
                {
                    break;
                }

                int doubled = 2 * error;
                if (doubled >= dy)
                {
                    error += dy;
                    x0 += stepX;
                }

                if (doubled <= dx)
                {
                    error += dx;
                    y0 += stepY;
                }
            }
        }

        private static void Plot(byte[] pixels, int width, int height, int x, int y)
        {
            for (int py = y - 1; py <= y + 1; py++)
            {
                for (int px = x - 1; px <= x + 1; px++)
                {
                    if (px >= 0 && px < width && py >= 0 && py < height)
                    {
                        pixels[py * width + px] = 0;
                    }
                }
            }
        }
    }
}
