using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    /// <summary>The stand-in server on a free loopback port, and the client started against it until its game scene appears.</summary>
    public sealed class GameSession : IDisposable
    {
        public StandInServer Server { get; } = new StandInServer(0);

        public GameSession()
        {
            Server.Start();
            Config.IPAddress = "127.0.0.1";
            Config.Port = Server.Port;
            PumpUntil(() => GameScene.Game != null);
        }

        public static void PumpUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out waiting for the client");
                CEnvir.GameLoop();
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static void Click(DXControl control) => control.OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));

        /// <summary>Every control of the type under the control.</summary>
        public static IEnumerable<T> All<T>(DXControl control) => control.Controls.SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(All<T>(c)));

        /// <summary>The one button under the control that reads the text.</summary>
        public static DXButton Button(DXControl control, string text) => All<DXButton>(control).Single(b => b.Label.Text == text);

        /// <summary>The text of every label under the control.</summary>
        public static List<string> Texts(DXControl control) =>
            control.Controls.SelectMany(c => (c is DXLabel label ? new[] { label.Text } : new string[0]).Concat(Texts(c))).ToList();

        /// <summary>How many of the item the inventory holds.</summary>
        public static long Held(string name) => GameScene.Game.Inventory.Where(x => x?.Info.ItemName == name).Sum(x => x.Count);

        public static string Chat => GameScene.Game.ChatBox.LogLabel.Text;

        public static DXButton MenuButton(string text) => GameScene.Game.MenuBox.Controls.OfType<DXButton>().Single(button => button.Label.Text == text);

        public void Dispose()
        {
            CEnvir.Disconnect();
            Server.Stop();
        }
    }

    /// <summary>A source of chance for the stand-in, scripted by a test: each draw gives the next value.</summary>
    public sealed class ScriptedRandom : Random
    {
        private readonly Queue<int> _values;
        public ScriptedRandom(params int[] values) => _values = new Queue<int>(values);
        public override int Next(int maxValue) => _values.Dequeue();
        public override int Next(int minValue, int maxValue) => _values.Dequeue();
    }
}
