// Part of the stand-in game server (not the real one): the one character it plays the client as.
using System.Drawing;
using Library;

namespace Server
{
    public sealed class Character
    {
        public string Name = "Rowan";
        public MirClass Class = MirClass.Warrior;
        public int Level = 12;
        public long Gold = 25000;
        public long HuntGold = 1500;
        /// <summary>Premium currency, bought with money: none, so purchases that need it are refused as unpaid.</summary>
        public long GameGold;
        public int MapIndex = 1;
        public Point Location = new Point(20, 20);
    }
}
