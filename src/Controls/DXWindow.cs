/*
 * Base class for the game's windows: a bordered, translucent panel with a title label and a close
 * button, whose client area sits inside a title bar, a footer and side edges. Each subclass states
 * its window type and whether its size is saved. LoadSettings finds or creates the matching
 * WindowSetting in the client's settings session and applies it. A left press starts a drag, or a
 * resize when it lands in the bottom-right grip. CEnvir sends the following moves and the release
 * to the same window, and the release writes the new place and size back and saves the session.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Envir;
using Client.UserModels;
using MirDB;

namespace Client.Controls
{
    public abstract class DXWindow : DXControl
    {
        /// <summary>
        /// Edge is the inset of the client area and the close button, ResizeGrip is the side of the
        /// bottom-right square that starts a resize, and MinimumSize is the smallest width and
        /// height a mouse resize allows.
        /// </summary>
        private const int TitleHeight = 28, FooterHeight = 18, Edge = 5, ResizeGrip = 10, MinimumSize = 50;

        public abstract WindowType Type { get; }
        public abstract bool CustomSize { get; }
        public abstract bool AutomaticVisiblity { get; }

        public DXLabel TitleLabel { get; }
        public DXButton CloseButton { get; }

        public bool HasTitle { get; set; } = true;
        public bool HasFooter { get; set; } = true;
        public bool HasTopBorder { get; set; } = true;
        public bool AllowResize { get; set; }
        public bool Movable { get; set; }

        public WindowSetting Settings { get; set; }

        /// <summary>The part of the window inside its title, footer and edges, in window coordinates.</summary>
        public Rectangle ClientArea => new Rectangle(Edge, Top, Size.Width - Edge * 2, Size.Height - Top - Bottom);
        /// <summary>
        /// The top inset is 28 with a title, 5 with only a top border, and 0 otherwise; for
        /// example, a 200x100 window with no title and no footer has ClientArea (5, 5, 190, 90).
        /// </summary>
        private int Top => HasTitle ? TitleHeight : HasTopBorder ? Edge : 0;
        private int Bottom => HasFooter ? FooterHeight : Edge;

        /// <summary>
        /// Where in the window the left press landed, in window coordinates, or null when no drag
        /// is under way.
        /// </summary>
        private Point? _dragOffset;
        private bool _resizing;

        protected DXWindow()
        {
            // The window joins whichever scene is active at the moment it is constructed.
            Parent = ActiveScene;
            Border = true;
            BackColour = Color.FromArgb(230, 16, 16, 16);

            TitleLabel = new DXLabel
            {
                Parent = this,
                IsControl = false,
                ForeColour = Color.FromArgb(198, 166, 99),
                Location = new Point(Edge + 3, 7),
            };

            CloseButton = new DXButton
            {
                Parent = this,
                Size = new Size(18, 18),
                Label = { Text = "X" },
            };
            // Closing only hides the window; it stays a child of its scene and can be shown again.
            CloseButton.MouseClick += (o, e) => Visible = false;
        }

        /// <summary>Moves the children a window placed from its own corner into its client area, under the title.</summary>
        protected void OffsetToClientArea()
        {
            // This reads ClientArea at call time, so HasTitle, HasFooter and HasTopBorder must
            // already hold their final values; calling it twice shifts the children twice.
            foreach (DXControl control in Controls)
                if (control != TitleLabel && control != CloseButton)
                    control.Location = new Point(control.Location.X + ClientArea.X, control.Location.Y + ClientArea.Y);
        }

        public void SetClientSize(Size clientSize)
        {
            // This is the inverse of ClientArea: a 300x200 client area with a title and a footer
            // gives a window of 310x246.
            Size = new Size(clientSize.Width + Edge * 2, clientSize.Height + Top + Bottom);
        }

        public override void OnSizeChanged(Size oValue, Size nValue)
        {
            base.OnSizeChanged(oValue, nValue);
            // This is skipped while CloseButton is still unassigned during construction;
            // afterwards the button stays pinned to the top-right corner at every resize.
            if (CloseButton != null) CloseButton.Location = new Point(nValue.Width - CloseButton.Size.Width - Edge, Edge);
        }

        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);
            if (nValue) BringToFront();
        }

        public virtual void ApplySettings()
        {
            // Until LoadSettings has run, this does nothing.
            if (Settings == null) return;

            Location = Settings.Location;
            // Only CustomSize windows get their saved size back; the others keep the size their
            // code gives them.
            if (CustomSize) Size = Settings.Size;
        }

        /// <summary>
        /// Takes this window's saved setting from the client's settings file (a new one holds its present place and size)
        /// and applies it. Moving or resizing the window by the mouse saves it again.
        /// </summary>
        public void LoadSettings()
        {
            DBCollection<WindowSetting> settings = CEnvir.Session.GetCollection<WindowSetting>();
            // There is one setting per window type, matched by Type.
            Settings = settings.Binding.FirstOrDefault(x => x.Window == Type);
            if (Settings == null)
            {
                // A new setting records the present place and size, so the ApplySettings call that
                // follows changes nothing.
                Settings = settings.CreateNewObject();
                Settings.Window = Type;
                Settings.Location = Location;
                Settings.Size = Size;
            }
            ApplySettings();
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Any button brings the window to the front, but only the left button can start a drag
            // or a resize.
            BringToFront();
            if (e.Button != MouseButtons.Left) return;

            // CEnvir passes the press in local coordinates, so for a 200x150 window a press at
            // (195, 145) starts a resize.
            if (AllowResize && e.X >= Size.Width - ResizeGrip && e.Y >= Size.Height - ResizeGrip) _resizing = true;
            else if (Movable) _dragOffset = e.Location;
        }

        /// <summary>Takes the mouse in main-form coordinates while the window is dragged or resized by its corner.</summary>
        public override void OnMouseMove(MouseEventArgs e)
        {
            if (_resizing)
            {
                // Moves arrive in main-form coordinates, so the new size is the cursor minus the
                // window's on-screen origin: with DisplayArea at (100, 80) and the cursor at (350,
                // 300), the size becomes 250x220, and each side is floored at 50.
                Size = new Size(Math.Max(MinimumSize, e.X - DisplayArea.X), Math.Max(MinimumSize, e.Y - DisplayArea.Y));
                return;
            }
            if (_dragOffset == null) return;

            // Location is relative to the parent, so the parent's origin and the press offset are
            // subtracted; the point that was pressed stays under the cursor.
            Point origin = Parent?.DisplayArea.Location ?? Point.Empty;
            Location = new Point(e.X - origin.X - _dragOffset.Value.X, e.Y - origin.Y - _dragOffset.Value.Y);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            // Settings are saved only when a drag or resize actually took place and settings have
            // been loaded.
            if ((_dragOffset != null || _resizing) && Settings != null)
            {
                Settings.Location = Location;
                if (CustomSize) Settings.Size = Size;
                CEnvir.Session.Save(true);
            }
            // Both flags are cleared on every release, whatever the button.
            _dragOffset = null;
            _resizing = false;
        }
    }
}
