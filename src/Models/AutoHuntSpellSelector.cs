/*
 * Decides whether a learned spell may be used by auto-hunt, and queues a spell action on the user.
 * TryGetUserMagic finds the learned entry for a MagicType in a snapshot of user.Magics and wraps
 * it in a UserMagicView. CanUseSpellInAutoHunt and IsSelected check that entry's Index against the
 * caller's set of selected indexes. CanCastNow checks cooldowns and mana for that view.
 * CastAtTarget and CastAtLocation read view.Info, so they need a non-null view, such as one
 * returned by TryGetUserMagic.
 */
using Client.Envir;
using Client.Scenes.Views;
using Library;
using Library.SystemModels;
using MirDB;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Client.Models
{
    internal static class AutoHuntSpellSelector
    {
        private static int _taoistIndex = 0;
        private static int _wizardIndex = 0;

        /// <summary>
        /// Keeps a magic's MagicInfo key together with the user's ClientUserMagic value, so later
        /// checks can read both the magic type or index and the per-user cooldown and cost.
        /// </summary>
        private sealed class UserMagicView
        {
            public MagicInfo Info;
            public ClientUserMagic UserMagic;
        }

        /// <summary>
        /// Returns the first entry whose MagicInfo.Magic equals type, skipping pairs with a null
        /// key or value. It returns false, with view left null, when the user or its Magics is null
        /// or nothing matches.
        /// </summary>
        private static bool TryGetUserMagic(UserObject user, MagicType type, out UserMagicView view)
        {
            view = null;
            if (user == null || user.Magics == null) return false;

            // Snapshot to avoid enumeration-changed
            var snapshot = user.Magics.ToArray();

            foreach (var kv in snapshot)
            {
                if (kv.Key == null || kv.Value == null) continue;
                if (kv.Key.Magic != type) continue;

                view = new UserMagicView { Info = kv.Key, UserMagic = kv.Value };
                return true;
            }

            return false;
        }

        /// <summary>
        /// The result comes from the first learned magic of this type: true only if its Index is in
        /// selected. A null or empty set counts as everything selected. Null Magics is treated as
        /// empty, so a type the user hasn't learned gives false.
        /// </summary>
        private static bool IsSelected(UserObject user, MagicType type, HashSet<int> selected)
        {
            // If nothing selected, assume user wants all known spells for that type
            if (selected == null || selected.Count == 0) return true;

            // Snapshot to avoid enumeration-changed
            var snapshot = (user.Magics ?? new Dictionary<MagicInfo, ClientUserMagic>()).ToArray();

            foreach (var kv in snapshot)
            {
                if (kv.Key == null) continue;
                if (kv.Key.Magic != type) continue;

                return selected.Contains(kv.Key.Index); // MirDB.DBObject.Index
            }

            return false;
        }

        /// <summary>
        /// Unlike IsSelected, an empty or null selection here means nothing is cast. For example,
        /// with a learned spell and an empty set, IsSelected alone would say true, but this returns
        /// false.
        /// </summary>
        private static bool CanUseSpellInAutoHunt(UserObject user, MagicType type, HashSet<int> selected)
        {
            if (!TryGetUserMagic(user, type, out UserMagicView view)) return false;

            // If user hasn't enabled any spells, don't force casting
            if (selected == null || selected.Count == 0)
            {
                return false;
            }

            return IsSelected(user, type, selected);
        }

        /// <summary>
        /// For example, with Stats[Stat.HP] of 1000 the threshold is 700: CurrentHP 699 needs
        /// healing, and 700 does not.
        /// </summary>
        private static bool NeedsHealing(UserObject user)
        {
            // Define "needs heal" as HP % below 70
            return user.CurrentHP < (user.Stats[Stat.HP] * 0.70);
        }

        /// <summary>
        /// All three gates must pass: the user-wide NextMagicTime, the spell's own NextCast, and
        /// mana. A Cost equal to CurrentMP is still allowed.
        /// </summary>
        private static bool CanCastNow(UserObject user, UserMagicView view)
        {
            if (view == null) return false;
            if (view.UserMagic == null) return false;

            if (CEnvir.Now < user.NextMagicTime) return false;
            if (CEnvir.Now < view.UserMagic.NextCast) return false;
            if (view.UserMagic.Cost > user.CurrentMP) return false;

            return true;
        }

        private static int Distance(Point a, Point b)
            => Functions.Distance(a, b);

        /// <summary>
        /// Scans a square of side 2*radius+1 around p, clipped to the map edges, so radius 2 covers
        /// at most 25 cells. Every live monster object on a cell is counted, so two monsters
        /// sharing a cell add 2. Cells with null Objects are skipped.
        /// </summary>
        private static int CountMobsNear(MapControl map, Point p, int radius)
        {
            int count = 0;
            for (int y = Math.Max(0, p.Y - radius); y <= Math.Min(map.Height - 1, p.Y + radius); y++)
            {
                for (int x = Math.Max(0, p.X - radius); x <= Math.Min(map.Width - 1, p.X + radius); x++)
                {
                    Cell cell = map.Cells[x, y];
                    if (cell?.Objects == null) continue;

                    for (int i = 0; i < cell.Objects.Count; i++)
                    {
                        if (cell.Objects[i].Race == ObjectType.Monster && !cell.Objects[i].Dead)
                            count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Direction points from the user toward the target. The action's arguments are the magic
        /// type, a one-element list with the target's ObjectID, a one-element list with its
        /// location, and false. The method only assigns MagicType and MagicAction, and it returns
        /// true unconditionally.
        /// </summary>
        private static bool CastAtTarget(UserObject user, MapObject target, UserMagicView view)
        {
            // Face the target and queue the spell action

            user.MagicType = view.Info.Magic;

            var dir = Functions.DirectionFromPoint(user.CurrentLocation, target.CurrentLocation);

            var targets = new List<uint> { target.ObjectID };
            var locs = new List<Point> { target.CurrentLocation };

            user.MagicAction = new ObjectAction(MirAction.Spell, dir, user.CurrentLocation, new object[] { view.Info.Magic, targets, locs, false });
            return true;
        }

        private static bool CastAtLocation(UserObject user, Point p, UserMagicView view)
        {
            user.MagicType = view.Info.Magic;

            var dir = Functions.DirectionFromPoint(user.CurrentLocation, p);

            // For location spells, send targetLocations
            var targets = new List<uint>();
            var locs = new List<Point> { p };

            user.MagicAction = new ObjectAction(MirAction.Spell, dir, user.CurrentLocation, new object[] { view.Info.Magic, targets, locs, false });
            return true;
        }
    }
}
