// Part of the stand-in game server (not the real one): horse races. The stand-in runs a practice race of one lap of four
// checkpoints between the character and two racers of its own, advancing them each tick, with the character's dash and
// slow bomb.
using System;
using System.Collections.Generic;
using System.Linq;
using C = Library.Network.ClientPackets;
using S = Library.Network.ServerPackets;

namespace Server
{
    public sealed partial class StandInServer
    {
        public const int RaceLaps = 1, RaceCheckpoints = 4;
        public static readonly TimeSpan RaceCountdown = TimeSpan.FromSeconds(1), RaceTimeLimit = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan DashBoost = TimeSpan.FromSeconds(2), DashCooldown = TimeSpan.FromSeconds(8);
        public static readonly TimeSpan SlowTime = TimeSpan.FromSeconds(2), SlowBombCooldown = TimeSpan.FromSeconds(10);
        private const int RaceOthersQueued = 2;

        /// <summary>A racer: checkpoints passed (fractional), checkpoints a second, boosts and slows, and its finish.</summary>
        private sealed class Racer
        {
            public string Name;
            public double Progress, Speed;
            public DateTime BoostUntil, SlowedUntil;
            public TimeSpan? Finish;
        }

        private sealed class HorseRace
        {
            public DateTime Start, LastTick, DashReady, BombReady;
            public List<Racer> Racers;
        }

        private HorseRace _race;
        private bool _raceQueued;

        private S.ChocoboRaceQueueUpdate RaceQueue() => new S.ChocoboRaceQueueUpdate
        {
            RaceConfigured = true, YouAreQueued = _raceQueued, RaceInProgress = _race != null, QueueCount = RaceOthersQueued + (_raceQueued ? 1 : 0),
            MaxPlayers = 8, RequiredCount = 4, Laps = RaceLaps, CheckpointCount = RaceCheckpoints,
        };

        private void Process(C.ChocoboRaceQueueRequest p) => Send(RaceQueue());

        private void Process(C.ChocoboRaceQueueJoin p)
        {
            _raceQueued = true;
            Send(RaceQueue());
        }

        private void Process(C.ChocoboRaceQueueLeave p)
        {
            _raceQueued = false;
            Send(RaceQueue());
        }

        private void Process(C.ChocoboRacePracticeStart p)
        {
            if (_race != null) return;

            DateTime now = DateTime.Now;
            _race = new HorseRace
            {
                Start = now, LastTick = now + RaceCountdown, DashReady = now, BombReady = now,
                Racers = new List<Racer>
                {
                    new Racer { Name = Character.Name, Speed = 1.0 },
                    new Racer { Name = OtherPlayerName, Speed = 0.9 },
                    new Racer { Name = "Kestrel", Speed = 1.1 },
                },
            };
            Send(RaceQueue());
            Send(RaceState());
        }

        private Racer RaceCharacter => _race.Racers[0];

        private S.ChocoboRaceState RaceState()
        {
            DateTime now = DateTime.Now;
            bool started = now >= _race.Start + RaceCountdown;
            int passed = (int)Math.Min(RaceLaps * RaceCheckpoints, RaceCharacter.Progress);
            TimeSpan Left(DateTime until) => until > now ? until - now : TimeSpan.Zero;
            return new S.ChocoboRaceState
            {
                Active = true, IsPractice = true, MovementLocked = !started, AbilitiesEnabled = started && RaceCharacter.Finish == null,
                DashBoostRemaining = Left(RaceCharacter.BoostUntil), DashCooldownRemaining = Left(_race.DashReady), SlowBombCooldownRemaining = Left(_race.BombReady),
                Lap = Math.Min(RaceLaps, passed / RaceCheckpoints + 1), TotalLaps = RaceLaps, NextCheckpoint = passed % RaceCheckpoints + 1, CheckpointCount = RaceCheckpoints,
                Place = _race.Racers.OrderByDescending(x => x.Finish == null ? x.Progress : 1000 - x.Finish.Value.TotalSeconds).ToList().IndexOf(RaceCharacter) + 1,
                RacersRemaining = _race.Racers.Count(x => x.Finish == null),
                TimeRemaining = Left(_race.Start + RaceCountdown + RaceTimeLimit),
            };
        }

        /// <summary>Each tick: the racers run on (twice as fast while boosted, half while slowed); the race ends when all finish or time runs out.</summary>
        private void RunRace()
        {
            DateTime now = DateTime.Now;
            if (_race == null || now < _race.LastTick + TimeSpan.FromMilliseconds(200)) return;

            double seconds = (now - _race.LastTick).TotalSeconds;
            _race.LastTick = now;
            foreach (Racer racer in _race.Racers.Where(x => x.Finish == null))
            {
                racer.Progress += racer.Speed * seconds * (now < racer.BoostUntil ? 2 : 1) * (now < racer.SlowedUntil ? 0.5 : 1);
                if (racer.Progress >= RaceLaps * RaceCheckpoints) racer.Finish = now - _race.Start - RaceCountdown;
            }

            bool over = _race.Racers.All(x => x.Finish != null) || now >= _race.Start + RaceCountdown + RaceTimeLimit;
            if (!over)
            {
                Send(RaceState());
                return;
            }

            List<Racer> order = _race.Racers.OrderBy(x => x.Finish ?? TimeSpan.MaxValue).ToList();
            Send(new S.ChocoboRaceResults
            {
                Results = order.Select((x, i) => new S.ChocoboRaceResult { Name = x.Name, Place = i + 1, DidNotFinish = x.Finish == null, FinishTime = x.Finish ?? TimeSpan.Zero }).ToList(),
            });
            _race = null;
            Send(RaceQueue());
        }

        /// <summary>Dash doubles the character's speed for 2 s (then 8 s to ready again); the slow bomb halves the next racer ahead's for 2 s (10 s to ready).</summary>
        private void Process(C.HorseRaceAbility p)
        {
            DateTime now = DateTime.Now;
            if (_race == null || now < _race.Start + RaceCountdown || RaceCharacter.Finish != null) return;

            if (p.Ability == Library.HorseRaceAbilityType.Dash)
            {
                if (now < _race.DashReady)
                {
                    Chat("Dash is not ready yet.");
                    return;
                }
                RaceCharacter.BoostUntil = now + DashBoost;
                _race.DashReady = now + DashCooldown;
            }
            else
            {
                if (now < _race.BombReady)
                {
                    Chat("The slow bomb is not ready yet.");
                    return;
                }
                Racer target = _race.Racers.Where(x => x != RaceCharacter && x.Finish == null).OrderBy(x => Math.Abs(x.Progress - RaceCharacter.Progress) + (x.Progress < RaceCharacter.Progress ? 100 : 0)).FirstOrDefault();
                if (target != null)
                {
                    target.SlowedUntil = now + SlowTime;
                    Chat($"Your slow bomb hits {target.Name}.");
                }
                _race.BombReady = now + SlowBombCooldown;
            }
            Send(RaceState());
        }
    }
}
