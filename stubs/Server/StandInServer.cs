// The stand-in game server. The real game server is not rebuilt: this one listens on 127.0.0.1, sends the start packet
// with its one character to a client that connects, and answers each client packet with one handler method per packet
// type (Process(C.X p)), from a small in-memory state. What the real server does on its own, the stand-in does when its
// operator types a command (see Command).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Library;
using Library.Network;
using C = Library.Network.ClientPackets;
using S = Library.Network.ServerPackets;

namespace Server
{
    public sealed partial class StandInServer
    {
        public const int DefaultPort = 7000;

        public int Port { get; }
        public Character Character { get; } = new Character();

        /// <summary>The start map, the one map that holds NPCs and monsters.</summary>
        public const int StartMapIndex = 1;

        /// <summary>The NPCs and monsters on the start map.</summary>
        public static readonly List<ClientMapObject> MapObjects = new List<ClientMapObject>
        {
            new ClientMapObject { ObjectID = 101, Name = "Castle Tax", Race = ObjectType.NPC, Location = new System.Drawing.Point(16, 6) },
            new ClientMapObject { ObjectID = 102, Name = "Gambling Master", Race = ObjectType.NPC, Location = new System.Drawing.Point(24, 12) },
            new ClientMapObject { ObjectID = 103, Name = "Brimetix's Forge", Race = ObjectType.NPC, Location = new System.Drawing.Point(31, 7) },
            new ClientMapObject { ObjectID = 104, Name = "Race Registrar", Race = ObjectType.NPC, Location = new System.Drawing.Point(34, 20) },
            new ClientMapObject { ObjectID = 201, Name = "Deer", Race = ObjectType.Monster, Location = new System.Drawing.Point(22, 24) },
            new ClientMapObject { ObjectID = 202, Name = "Deer", Race = ObjectType.Monster, Location = new System.Drawing.Point(8, 26) },
            new ClientMapObject { ObjectID = 203, Name = "Oma Warrior", Race = ObjectType.Monster, Location = new System.Drawing.Point(33, 14) },
        };

        private readonly TcpListener _listener;
        private readonly List<Connection> _connections = new List<Connection>();
        private readonly DateTime _started = DateTime.Now;
        private volatile bool _running;

        public StandInServer(int port)
        {
            Globals.Load(Globals.DataFile);
            EarnMilestones(false);

            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Start()
        {
            _running = true;
            new Thread(Accept) { IsBackground = true }.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _running = false;
            _listener.Stop();
            lock (this)
                foreach (Connection connection in _connections)
                    connection.Disconnect();
        }

        private void Accept()
        {
            while (_running)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (SocketException) { break; }
                catch (ObjectDisposedException) { break; }

                lock (this)
                {
                    Connection connection = new Connection(client);
                    _connections.Add(connection);
                    connection.Enqueue(new S.StartInformation
                    {
                        Name = Character.Name,
                        Class = Character.Class,
                        Level = Character.Level,
                        Gold = Character.Gold,
                        HuntGold = Character.HuntGold,
                        GameGold = Character.GameGold,
                        MapIndex = Character.MapIndex,
                        Location = Character.Location,
                    });
                    connection.Enqueue(new S.MapObjects { Objects = MapObjects });
                    connection.Enqueue(WorldEvents());
                    connection.Enqueue(new S.BrimetixSnapshots { Snapshots = Character.PromotedItems });
                    connection.Enqueue(InventoryInfo());
                    connection.Enqueue(new S.StorageInfo { Items = Character.Storage.ToList() });
                    connection.Enqueue(CraftingState());
                    connection.Enqueue(new S.GameStoreFavourites { Favourites = Character.StoreFavourites.ToList() });
                    connection.Enqueue(TopItems());
                    connection.Enqueue(ParagonInfo());
                    connection.Enqueue(AchievementProgressInfo());
                    connection.Enqueue(MilestoneList());
                    connection.Enqueue(UserCompanions());
                    connection.Enqueue(HeroInfo());
                    connection.Enqueue(BeastmasterInfo());
                    connection.Enqueue(CompanyInfo());
                    connection.Enqueue(new S.GuildInfo { Info = Character.Guild });
                }
                Console.WriteLine("A client connected.");
            }
        }

        private void Loop()
        {
            while (_running)
            {
                lock (this)
                {
                    ReturnDispatch();
                    RunRace();
                    EndCrafting();
                    IslandReady();
                    _connections.RemoveAll(connection => !connection.Connected && connection.ReceiveList.IsEmpty);
                    foreach (Connection connection in _connections)
                        while (connection.ReceiveList.TryDequeue(out Packet packet))
                            if (!packet.Dispatch(this))
                                Console.WriteLine($"No handler for {packet.GetType().Name}.");
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>Sends a packet to every connected client.</summary>
        public void Send(Packet packet)
        {
            lock (this)
                foreach (Connection connection in _connections)
                    connection.Enqueue(packet);
        }

        private void Process(C.HelpRequestInfo p)
        {
            Send(new S.HelpInfo { Categories = Globals.HelpCategoryList.Binding });
        }

        private void Process(C.CalendarRequestInfo p)
        {
            Send(new S.CalendarInfo { Events = Globals.CalendarEventInfoList.Binding });
        }

        /// <summary>The world events of the game data that still run, each with the time it has left since the server started.</summary>
        private IEnumerable<ClientWorldEventInfo> RunningWorldEvents() =>
            Globals.WorldEventInfoList.Binding.Where(worldEvent => worldEvent.TimeRemaining > DateTime.Now - _started);

        private S.WorldEventInfo WorldEvents() => new S.WorldEventInfo
        {
            Events = RunningWorldEvents().Select(worldEvent => new ClientWorldEventInfo
            {
                EventName = worldEvent.EventName,
                Description = worldEvent.Description,
                TimeRemaining = worldEvent.TimeRemaining - (DateTime.Now - _started),
                Monsters = worldEvent.Monsters,
            }).ToList(),
        };

        /// <summary>
        /// Carries out one operator command: its first word names it, the rest is its text. Returns what to print.
        /// </summary>
        public string Command(string line)
        {
            string[] words = (line ?? string.Empty).Trim().Split(new[] { ' ' }, 2);

            switch (words[0].ToLowerInvariant())
            {
                case "":
                    return null;
                case "announce":
                    return Announce(words.Length > 1 ? words[1] : string.Empty);
                case "levelup":
                    return LevelUp();
                case "kill":
                    return Kill(words.Length > 1 ? words[1] : string.Empty);
                case "invite":
                    return TripleTriadInvite();
                case "petbattle":
                    return PetBattle();
                case "admin":
                    return Admin();
                case "rift":
                    return Rift();
                default:
                    return $"Unknown command: {words[0]}";
            }
        }

        /// <summary>Shows the text in every client's banner for 30 seconds.</summary>
        public string Announce(string text)
        {
            Send(new S.ScrollingMessage { Message = text, Duration = 30 });
            return $"Announced: {text}";
        }

        /// <summary>The character gains a level, and every client is told.</summary>
        public string LevelUp()
        {
            lock (this)
                Character.Level++;
            Send(new S.LevelUpAnnouncement { Name = Character.Name, Level = Character.Level, FaceIndex = (int)Character.Class });
            Send(AchievementProgressInfo());
            return $"{Character.Name} is now level {Character.Level}.";
        }

        /// <summary>
        /// The character kills one of the named monster: its kill count goes up (achievements, milestones, hunt logs), each
        /// running world event that still needs it counts the kill, and every client gets what changed.
        /// </summary>
        public string Kill(string monsterName)
        {
            int counted = 0;
            lock (this)
            {
                if (!Globals.MonsterInfoList.Binding.Any(x => string.Equals(x.MonsterName, monsterName, StringComparison.OrdinalIgnoreCase)))
                    return $"There is no monster named {monsterName}.";

                Character.Kills[monsterName] = Kills(monsterName) + 1;
                LearnBeast(monsterName);
                RiftKill(monsterName);
                ContractKill(monsterName);
                Send(AchievementProgressInfo());
                EarnMilestones(true);
                Send(MilestoneList());

                foreach (ClientWorldEventInfo worldEvent in RunningWorldEvents())
                    foreach (ClientWorldEventMonster monster in worldEvent.Monsters ?? new List<ClientWorldEventMonster>())
                        if (string.Equals(monster.MonsterName, monsterName, StringComparison.OrdinalIgnoreCase) && monster.CurrentKills < monster.RequiredKills)
                        {
                            monster.CurrentKills++;
                            counted++;
                        }
                if (counted > 0) Send(WorldEvents());
            }

            return $"{monsterName} killed ({Kills(monsterName)} in all); {counted} world event objective(s) counted it.";
        }
    }
}
