// The renderer's stand-in. The real client draws through Direct3D, which is not rebuilt here: instead the active
// scene's tree of controls is drawn onto the main form with System.Drawing (back colour with opacity, border, text,
// a blank placeholder for images, children in order and clipped to their parent; the text of a disabled control in grey).
using System.Drawing;
using System.Windows.Forms;

namespace Client.Controls
{
    public static class DXRenderer
    {
        public static void Draw(Graphics graphics, DXControl control, float opacity = 1F, bool enabled = true)
        {
            if (control == null || !control.Visible || control.IsDisposed) return;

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
                // Text is wrapped only where the label asks for it (or breaks its own lines); otherwise it is clipped.
                TextFormatFlags format = label.DrawFormat | TextFormatFlags.NoPadding;
                if ((format & TextFormatFlags.WordBreak) == 0 && !label.Text.Contains("\n")) format |= TextFormatFlags.SingleLine;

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
