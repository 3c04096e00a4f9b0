/*
 * Keeps the latest chat lines in a bounded queue and shows them as one bottom-aligned,
 * word-wrapping label, so the newest line sits at the bottom. Each ReceiveChat call adds a line,
 * drops the oldest past MaxLines, then rewrites the whole label text.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.UserModels;
using Library;

namespace Client.Scenes.Views
{
    /// <summary>
    /// A small log of the chat lines the game scene receives, newest at the bottom.
    /// </summary>
    public sealed class ChatLogDialog : DXWindow
    {
        private const int MaxLines = 8;

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        private readonly Queue<string> _lines = new Queue<string>();
        public DXLabel LogLabel { get; }

        public ChatLogDialog()
        {
            TitleLabel.Text = "Chat";
            CloseButton.Visible = false;
            HasFooter = false;
            // The height fits MaxLines rows of 14 pixels plus 4 of padding: 8 * 14 + 4 = 116.
            SetClientSize(new Size(420, MaxLines * 14 + 4));

            LogLabel = new DXLabel
            {
                Parent = this,
                AutoSize = false,
                IsControl = false,
                Location = new Point(ClientArea.X + 4, ClientArea.Y + 2),
                Size = new Size(ClientArea.Width - 8, ClientArea.Height - 4),
                DrawFormat = TextFormatFlags.Bottom | TextFormatFlags.WordBreak,
            };
        }

        public void ReceiveChat(string message, MessageType type)
        {
            // System messages appear bare, and any other type is prefixed with its enum name in
            // brackets.
            _lines.Enqueue(type == MessageType.System ? message : $"[{type}] {message}");
            while (_lines.Count > MaxLines) _lines.Dequeue();

            // The trim runs before the join, so the label never holds more than MaxLines lines:
            // the ninth message pushes out the first.
            LogLabel.Text = string.Join("\n", _lines);
        }
    }
}
