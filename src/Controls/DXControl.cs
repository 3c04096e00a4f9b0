/*
 * Keeps a tree of controls in which each control's Parent and its parent's Controls list always
 * change together. A control's form rectangle and its effective visibility are both worked out
 * from its chain of parents. Mouse hit testing checks children from last to first, so later
 * children win, and BringToFront moves a control to the end of that list. Each tick, Process walks
 * down through visible, undisposed children. Dispose disposes the children first and then detaches
 * the control. Most property setters ignore an unchanged value before running their change hook.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Client.Envir;

namespace Client.Controls
{
    /// <summary>
    /// Base of every control: a plain tree of rectangles drawn onto the main form (see <see cref="DXRenderer"/>).
    /// </summary>
    public class DXControl : IDisposable
    {
        public const int DefaultHeight = 18;
        public const int SmallButtonHeight = 16;

        /// <summary>The scene whose tree is processed, drawn and fed the mouse; windows created without a parent join it.</summary>
        public static DXControl ActiveScene { get; set; }
        public static MirLibrary InterfaceLibrary { get; set; }

        public List<DXControl> Controls { get; } = new List<DXControl>();

        private DXControl _parent;
        public DXControl Parent
        {
            get => _parent;
            set
            {
                // The old parent loses this control before the new parent appends it, so the
                // control ends up as the new parent's front-most child. Visibility is then
                // recomputed because the new parent may be hidden.
                if (_parent == value) return;
                _parent?.Controls.Remove(this);
                _parent = value;
                _parent?.Controls.Add(this);
                UpdateIsVisible();
                OnParentChanged();
            }
        }

        protected virtual void OnParentChanged() { }

        private Point _location;
        public Point Location
        {
            get => _location;
            set
            {
                if (_location == value) return;
                _location = value;
                LocationChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private Size _size;
        public Size Size
        {
            get => _size;
            set
            {
                if (_size == value) return;
                // The old size is kept so that overrides receive both the old and the new size.
                Size oValue = _size;
                _size = value;
                OnSizeChanged(oValue, value);
            }
        }

        private bool _visible = true;
        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                // OnVisibleChanged runs before UpdateIsVisible, so VisibleChanged handlers still
                // see the old IsVisible.
                OnVisibleChanged(!value, value);
                UpdateIsVisible();
            }
        }

        /// <summary>Visible, and every parent visible.</summary>
        public bool IsVisible { get; private set; } = true;

        public bool Enabled { get; set; } = true;
        public bool IsControl { get; set; } = true;
        public bool PassThrough { get; set; }
        public bool Border { get; set; }
        public Color BorderColour { get; set; } = Color.FromArgb(198, 166, 99);
        public Color BackColour { get; set; } = Color.Empty;
        private Color _foreColour = Color.White;
        public Color ForeColour
        {
            get => _foreColour;
            set
            {
                // There is no equality check here, so OnForeColourChanged runs on every
                // assignment.
                _foreColour = value;
                OnForeColourChanged();
            }
        }
        public bool DrawTexture { get; set; }
        public float Opacity { get; set; } = 1F;
        public string Hint { get; set; }
        public object Tag { get; set; }
        public bool IsDisposed { get; private set; }

        /// <summary>The control's rectangle on the main form.</summary>
        public Rectangle DisplayArea
        {
            get
            {
                Point location = Location;
                // Adds every ancestor's Location: a control at (5,5) in a parent at (10,20) inside
                // a root at (100,0) ends up at (115,25).
                for (DXControl parent = Parent; parent != null; parent = parent.Parent)
                    location.Offset(parent.Location);
                return new Rectangle(location, Size);
            }
        }

        public event EventHandler<MouseEventArgs> MouseClick, MouseWheel, MouseDown;
        public event EventHandler MouseEnter, MouseLeave, VisibleChanged, SizeChanged, LocationChanged, Disposing, BeforeDraw, AfterDraw;

        public virtual void OnVisibleChanged(bool oValue, bool nValue)
        {
            VisibleChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void OnIsVisibleChanged(bool oValue, bool nValue) { }
        protected virtual void OnForeColourChanged() { }

        public virtual void OnSizeChanged(Size oValue, Size nValue)
        {
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateIsVisible()
        {
            bool nValue = Visible && (Parent == null || Parent.IsVisible);
            // Stops once the value has not changed, so a subtree already hidden by an ancestor is
            // not walked again. The snapshot protects against handlers that change Controls.
            if (nValue == IsVisible) return;

            IsVisible = nValue;
            OnIsVisibleChanged(!nValue, nValue);
            foreach (DXControl control in Controls.ToArray())
                control.UpdateIsVisible();
        }

        /// <summary>The top-most visible control under the point (form coordinates) that takes the mouse, or null.</summary>
        public DXControl GetControl(Point location)
        {
            // A hidden or disposed control hides its whole subtree from the mouse, even when a
            // child would contain the point.
            if (!Visible || IsDisposed || !DisplayArea.Contains(location)) return null;

            // Walks from last to first so the most recently added child takes the point first. A
            // null result falls through to earlier siblings.
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                DXControl control = Controls[i].GetControl(location);
                if (control != null) return control;
            }

            // A control with IsControl false, or with PassThrough set, never takes the mouse
            // itself. The search then goes on to earlier siblings of its parent, or to the parent.
            return IsControl && !PassThrough ? this : null;
        }

        /// <summary>The form-coordinate mouse event moved to this control's own coordinates.</summary>
        public MouseEventArgs ToLocal(MouseEventArgs e)
        {
            Rectangle area = DisplayArea;
            // If the control sits at (100,40) and the mouse is at (130,55), the local point is
            // (30,15).
            return new MouseEventArgs(e.Button, e.Clicks, e.X - area.X, e.Y - area.Y, e.Delta);
        }

        public virtual void OnMouseClick(MouseEventArgs e)
        {
            // Disabled controls suppress click, down and wheel events, but enter and leave still
            // fire.
            if (Enabled) MouseClick?.Invoke(this, e);
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
            if (Enabled) MouseDown?.Invoke(this, e);
        }

        public virtual void OnMouseMove(MouseEventArgs e) { }
        public virtual void OnMouseUp(MouseEventArgs e) { }

        public virtual void OnMouseWheel(MouseEventArgs e)
        {
            if (Enabled) MouseWheel?.Invoke(this, e);
        }

        public virtual void OnMouseEnter()
        {
            MouseEnter?.Invoke(this, EventArgs.Empty);
        }

        public virtual void OnMouseLeave()
        {
            MouseLeave?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Draws part of an image onto the scene, during the control's drawing (see <see cref="DXRenderer.PresentTexture"/>).</summary>
        protected static void PresentTexture(object texture, DXControl parent, Rectangle displayArea, Color colour, DXControl control) =>
            DXRenderer.PresentTexture(texture, displayArea, colour);

        public void OnBeforeDraw() => BeforeDraw?.Invoke(this, EventArgs.Empty);
        public void OnAfterDraw() => AfterDraw?.Invoke(this, EventArgs.Empty);

        /// <summary>Called every tick of the loop while the control is in the active scene.</summary>
        public virtual void Process()
        {
            // Uses a snapshot because Process may add or remove children while the loop runs.
            foreach (DXControl control in Controls.ToArray())
                if (control.Visible && !control.IsDisposed) control.Process();
        }

        public void BringToFront()
        {
            // Does nothing on a root control. Moving the control to the end of the list makes it
            // win hit tests against its siblings.
            if (Parent == null) return;
            Parent.Controls.Remove(this);
            Parent.Controls.Add(this);
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || IsDisposed) return;

            // Disposing fires while IsDisposed is still false. Children are disposed next, and
            // clearing Parent last removes this control from its parent's list.
            Disposing?.Invoke(this, EventArgs.Empty);
            IsDisposed = true;
            foreach (DXControl control in Controls.ToArray())
                control.Dispose();
            Parent = null;
        }
    }
}
