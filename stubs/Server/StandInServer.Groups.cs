// Part of the stand-in game server (not the real one): instances and their party finder, vortex points, rifts, the
// MOBA arena queue, horse races (a practice race it runs against two racers of its own) and looking-for-group entries.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Library;
using C = Library.Network.ClientPackets;
using S = Library.Network.ServerPackets;

namespace Server
{
    public sealed partial class StandInServer
    {
        private int _returnMap;
        private Point _returnLocation;
        private readonly List<PartyFinderEntryInfo> _partyFinder = new List<PartyFinderEntryInfo>
        {
            new PartyFinderEntryInfo { LeaderName = OtherPlayerName, InstanceName = "Spider Den", SlotsNeeded = 2, Comment = "tanks welcome" },
        };
        private readonly List<LFGEntryInfo> _lfg = new List<LFGEntryInfo>
        {
            new LFGEntryInfo { LeaderName = OtherPlayerName, RequiredLevel = 10, ActivityType = LFGActivityType.Dungeon, SlotsNeeded = 2, Comment = "Spider Den run" },
            new LFGEntryInfo { LeaderName = "Kestrel", RequiredLevel = 20, ActivityType = LFGActivityType.Questing, SlotsNeeded = 1 },
        };
        private readonly List<S.ClientVortexPoint> _vortex = new List<S.ClientVortexPoint>
        {
            new S.ClientVortexPoint { Index = 1, Name = "Home", Location = new Point(20, 20) },
            new S.ClientVortexPoint { Index = 2, Name = "Spider Den Gate", Location = new Point(35, 12) },
            new S.ClientVortexPoint { Index = 3, Name = "Dragon Peak", Location = new Point(30, 27) },
        };

        private void MoveCharacter(int mapIndex, Point location)
        {
            Character.MapIndex = mapIndex;
            Character.Location = location;
            Send(new S.MapChanged { MapIndex = mapIndex, Location = location });
            if (mapIndex == StartMapIndex) Send(new S.MapObjects { Objects = MapObjects });
        }

        private void Process(C.RequestInstanceList p) => Send(new S.InstanceList { Instances = Globals.InstanceInfoList.Binding });

        /// <summary>Takes the character into an open instance of its level; LeaveInstance brings it back where it was.</summary>
        private void Process(C.TeleportToInstance p)
        {
            ClientInstanceInfo instance = Globals.InstanceInfoList.Binding.FirstOrDefault(x => x.Id == p.InstanceId);
            string refusal = instance == null || !instance.Enabled ? "That instance is closed."
                : Character.Level < instance.MinLevel || Character.Level > instance.MaxLevel ? $"{instance.Name} is for levels {instance.MinLevel} to {instance.MaxLevel}."
                : null;
            if (refusal != null)
            {
                Send(new S.TeleportResult { Success = false, Message = refusal });
                return;
            }

            if (_returnMap == 0)
            {
                _returnMap = Character.MapIndex;
                _returnLocation = Character.Location;
            }
            MoveCharacter(instance.MapIndex, new Point(10, 10));
            Send(new S.TeleportResult { Success = true, Message = $"You enter {instance.Name}." });
        }

        private void Process(C.LeaveInstance p)
        {
            if (_returnMap == 0)
            {
                Chat("You are not in an instance.");
                return;
            }
            MoveCharacter(_returnMap, _returnLocation);
            _returnMap = 0;
            Chat("You leave the instance.");
        }

        private void Process(C.RequestPartyFinderList p) => Send(new S.PartyFinderList { Entries = _partyFinder.ToList() });

        /// <summary>Posts (or replaces) the character's party for an instance, needing the rest of its party.</summary>
        private void Process(C.CreatePartyFinderEntry p)
        {
            ClientInstanceInfo instance = Globals.InstanceInfoList.Binding.FirstOrDefault(x => x.Id == p.InstanceId);
            if (instance == null) return;

            _partyFinder.RemoveAll(x => x.LeaderName == Character.Name);
            _partyFinder.Add(new PartyFinderEntryInfo { LeaderName = Character.Name, InstanceName = instance.Name, SlotsNeeded = Math.Max(1, instance.MaxPlayers - 1), Comment = p.Comment });
            Send(new S.PartyFinderList { Entries = _partyFinder.ToList() });
        }

        private void Process(C.RemovePartyFinderEntry p)
        {
            _partyFinder.RemoveAll(x => x.LeaderName == Character.Name);
            Send(new S.PartyFinderList { Entries = _partyFinder.ToList() });
        }

        /// <summary>Joins another's party, for an instance of the character's level.</summary>
        private void Process(C.PartyFinderApply p)
        {
            PartyFinderEntryInfo entry = _partyFinder.FirstOrDefault(x => x.LeaderName == p.LeaderName);
            ClientInstanceInfo instance = Globals.InstanceInfoList.Binding.FirstOrDefault(x => x.Name == entry?.InstanceName);
            if (entry == null) Chat("That party is gone.");
            else if (entry.LeaderName == Character.Name) Chat("You cannot join your own party.");
            else if (instance != null && (Character.Level < instance.MinLevel || Character.Level > instance.MaxLevel)) Chat($"{instance.Name} is for levels {instance.MinLevel} to {instance.MaxLevel}.");
            else Chat($"{entry.LeaderName} takes you into the party for {entry.InstanceName}.");
        }

        private void Process(C.RequestVortexList p) => Send(new S.VortexList { Points = _vortex.ToList() });

        private void Process(C.VortexTeleport p)
        {
            S.ClientVortexPoint point = _vortex.FirstOrDefault(x => x.Index == p.VortexIndex);
            if (point == null) return;

            MoveCharacter(Character.MapIndex, point.Location);
            Chat($"The vortex carries you to {point.Name}.");
        }

        private void Process(C.VortexRemove p)
        {
            _vortex.RemoveAll(x => x.Index == p.VortexIndex);
            Send(new S.VortexList { Points = _vortex.ToList() });
        }

        public const int RiftKills = 4;
        public static readonly TimeSpan RiftTime = TimeSpan.FromMinutes(10);
        private const string RiftGuardian = "Oma King";
        private DateTime? _riftStart;
        private int _riftKills;

        /// <summary>A rift opens (operator command rift): four kills fill it, then its guardian comes; killing it closes the rift.</summary>
        public string Rift()
        {
            lock (this)
            {
                _riftStart = DateTime.Now;
                _riftKills = 0;
                SendRift();
            }
            return "A rift opens.";
        }

        private void SendRift() => Send(new S.RiftProgressUpdate
        {
            Progress = 100f * _riftKills / RiftKills, RiftLevel = 3, TimeRemaining = RiftTime - (DateTime.Now - _riftStart.Value), GuardianSpawned = _riftKills >= RiftKills,
        });

        /// <summary>A kill in an open rift: it counts toward the rift, or, once the guardian is out, the guardian's death closes it.</summary>
        private void RiftKill(string monsterName)
        {
            if (_riftStart == null) return;

            TimeSpan taken = DateTime.Now - _riftStart.Value;
            if (taken > RiftTime || _riftKills >= RiftKills && string.Equals(monsterName, RiftGuardian, StringComparison.OrdinalIgnoreCase))
            {
                Send(new S.RiftCompleted { Success = taken <= RiftTime, CompletionTime = taken });
                _riftStart = null;
                return;
            }
            if (_riftKills >= RiftKills) return;

            _riftKills++;
            SendRift();
            if (_riftKills == RiftKills) Send(new S.RiftGuardianSpawned { GuardianName = RiftGuardian });
        }

        public const int ArenaRequired = 10, ArenaTeamSize = 5;
        /// <summary>Players of the stand-in's world already waiting for the arena.</summary>
        private const int ArenaOthersQueued = 3;
        private bool _arenaQueued;

        private S.MoBaArenaQueueUpdate ArenaQueue() => new S.MoBaArenaQueueUpdate
        {
            ArenaConfigured = true, YouAreQueued = _arenaQueued, QueueCount = ArenaOthersQueued + (_arenaQueued ? 1 : 0), RequiredCount = ArenaRequired, MaxPlayersPerTeam = ArenaTeamSize,
        };

        private void Process(C.MoBaArenaQueueRequest p) => Send(ArenaQueue());

        private void Process(C.MoBaArenaQueueJoin p)
        {
            _arenaQueued = true;
            Send(ArenaQueue());
        }

        private void Process(C.MoBaArenaQueueLeave p)
        {
            _arenaQueued = false;
            Send(ArenaQueue());
        }

        private void Process(C.RequestLFGList p) => Send(new S.LFGList { Entries = _lfg.ToList() });

        private void Process(C.CreateLFGEntry p)
        {
            _lfg.RemoveAll(x => x.LeaderName == Character.Name);
            _lfg.Add(new LFGEntryInfo { LeaderName = Character.Name, RequiredLevel = p.RequiredLevel, ActivityType = (LFGActivityType)Math.Min(p.ActivityType, (byte)3), SlotsNeeded = 4, Comment = p.Comment });
            Send(new S.LFGList { Entries = _lfg.ToList() });
        }

        private void Process(C.RemoveLFGEntry p)
        {
            _lfg.RemoveAll(x => x.LeaderName == Character.Name);
            Send(new S.LFGList { Entries = _lfg.ToList() });
        }

        /// <summary>Applies to another's group, from its required level.</summary>
        private void Process(C.LFGApply p)
        {
            LFGEntryInfo entry = _lfg.FirstOrDefault(x => x.LeaderName == p.LeaderName);
            if (entry == null) Chat("That group is gone.");
            else if (entry.LeaderName == Character.Name) Chat("You cannot apply to your own group.");
            else if (Character.Level < entry.RequiredLevel) Chat($"{entry.LeaderName}'s group needs level {entry.RequiredLevel}.");
            else Chat($"You applied to {entry.LeaderName}'s group.");
        }
    }
}
