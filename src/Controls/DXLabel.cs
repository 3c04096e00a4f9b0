/*
 * Holds a label's text, font and draw flags, which the renderer reads when it draws. A change to
 * the text, the font or AutoSize measures the text again and, while AutoSize is on, makes the size
 * fit it.
 */
using System.Drawing;
using System.Windows.Forms;
using Client.Envir;

namespace Client.Controls
{
    public class DXLabel : DXControl
    {
        private string _text = string.Empty;
        public string Text
        {
            get => _text;
            set
            {
                // Null is stored as empty, so Text.Length here and in the renderer never meets
                // null.
                _text = value ?? string.Empty;
                UpdateAutoSize();
            }
        }

        private Font _font = new Font(Config.FontName, CEnvir.FontSize(8F));
        public Font Font
        {
            get => _font;
            set
            {
                _font = value;
                UpdateAutoSize();
            }
        }

        private bool _autoSize = true;
        /// <summary>While true, the size follows the text at once.</summary>
        public bool AutoSize
        {
            get => _autoSize;
            set
            {
                _autoSize = value;
                UpdateAutoSize();
            }
        }

        /// <summary>
        /// Changing DrawFormat does not measure again; the size catches up at the next change of
        /// Text, Font or AutoSize.
        /// </summary>
        public TextFormatFlags DrawFormat { get; set; }
        public bool Outline { get; set; }
        public Color OutlineColour { get; set; } = Color.Black;

        private void UpdateAutoSize()
        {
            // With AutoSize off the size stays as the owner set it, as item cells do for their
            // fixed labels.
            if (!AutoSize) return;

            // One pixel more than measured, or the last letter may be clipped.
            Size = Text.Length == 0 ? Size.Empty : TextRenderer.MeasureText(Text, Font, Size.Empty, DrawFormat | TextFormatFlags.NoPadding) + new Size(1, 0);
        }
    }
}
