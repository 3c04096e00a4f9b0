// The renderer's stand-in. The real client draws through Direct3D, which is not rebuilt here: instead the active
// scene's tree of controls is drawn onto the main form with System.Drawing (back colour with opacity, border, text,
// a blank placeholder for images, children in order and clipped to their parent; the text of a disabled control in grey).
using System.Drawing;
using System.Windows.Forms;

namespace Client.Controls
{
    public static class DXRenderer
    {
        private static Graphics _graphics;

        /// <summary>An image drawn by a control while it draws: the art is not shipped, so its area is filled in the colour.</summary>
        public static void PresentTexture(object texture, Rectangle displayArea, Color colour)
        {
            if (_graphics == null) return;
            using (SolidBrush brush = new SolidBrush(colour))
                _graphics.FillRectangle(brush, displayArea);
        }

        public static void Draw(Graphics graphics, DXControl control, float opacity = 1F, bool enabled = true)
        {
            if (control == null || !control.Visible || control.IsDisposed) return;

            _graphics = graphics;

            control.OnBeforeDraw();
            opacity *= control.Opacity;
            enabled &= control.Enabled;
            Rectangle area = control.DisplayArea;

            if (control.BackColour != Color.Empty)
                using (SolidBrush brush = new SolidBrush(Color.FromArgb((int)(control.BackColour.A * opacity), control.BackColour)))
                    graphics.FillRectangle(brush, area);

            if (control is DXImageControl)
                graphics.FillRectangle(Brushes.DimGray, area);

            if (control is DXButton button && button.Index >= 0)
                using (SolidBrush brush = new SolidBrush(button.ForeColour))
                    graphics.FillRectangle(brush, area.X + 3, area.Y + 3, area.Width - 6, area.Height - 6);

            if (control is DXLabel label && label.Text.Length > 0)
            {
                // Text wraps inside a label of several lines; a label one line high shows as much of its line as fits.
                TextFormatFlags format = label.DrawFormat | TextFormatFlags.NoPadding;
                if (area.Height < label.Font.Height * 2 && !label.Text.Contains("\n")) format |= TextFormatFlags.SingleLine;

                if (label.Outline)
                    foreach (Point offset in new[] { new Point(-1, 0), new Point(1, 0), new Point(0, -1), new Point(0, 1) })
                        TextRenderer.DrawText(graphics, label.Text, label.Font, new Rectangle(area.X + offset.X, area.Y + offset.Y, area.Width, area.Height), label.OutlineColour, format);

                TextRenderer.DrawText(graphics, label.Text, label.Font, area, enabled ? label.ForeColour : Color.Gray, format);
            }

            if (control.Border)
                using (Pen pen = new Pen(control.BorderColour))
                    graphics.DrawRectangle(pen, area.X, area.Y, area.Width - 1, area.Height - 1);

            Region clip = graphics.Clip;
            graphics.IntersectClip(area);
            foreach (DXControl child in control.Controls.ToArray())
                Draw(graphics, child, opacity, enabled);
            graphics.Clip = clip;

            control.OnAfterDraw();
        }
    }
}
