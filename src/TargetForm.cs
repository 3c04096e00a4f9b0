using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Scenes;

namespace Client
{
    /// <summary>
    /// The main window: every control of the active scene is drawn on it, and its mouse is routed to them.
    /// </summary>
    public sealed class TargetForm : Form
    {
        public TargetForm()
        {
            Text = "Game Client";
            ClientSize = Config.GameSize;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            BackColor = Color.Black;
            DoubleBuffered = true;

            MouseDown += (o, e) =>
            {
                // A press on the scene takes the keys back from a text box; the box returns to the form on the next frame.
                if (ActiveControl is TextBox box)
                {
                    Controls.Remove(box);
                    Focus();
                }
                CEnvir.MouseDown(e);
            };
            MouseUp += (o, e) => CEnvir.MouseUp(e);
            MouseMove += (o, e) => CEnvir.MouseMove(e);
            MouseClick += (o, e) => CEnvir.MouseClick(e);
            MouseWheel += (o, e) => CEnvir.MouseWheel(e);
            KeyDown += (o, e) => GameScene.Game?.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (DXControl.ActiveScene == null)
                TextRenderer.DrawText(e.Graphics, $"Connecting to {Config.IPAddress}:{Config.Port}...", Font, ClientRectangle, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            else
                DXRenderer.Draw(e.Graphics, DXControl.ActiveScene);
        }
    }
}
