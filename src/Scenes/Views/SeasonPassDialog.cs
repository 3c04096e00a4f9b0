/*
 * Shows the current season pass: name, description, time left, tier, experience progress, the
 * premium offer, and a scrolling list of tier rewards. Data comes in through UpdateSeasonPassInfo,
 * which stores the season and the player's progress in two fields and then rebinds a fixed pool of
 * reward rows through UpdateRewardDisplay. The purchase, refresh and claim buttons only enqueue
 * packets through CEnvir.Enqueue and change none of the shown state. The view changes only when
 * UpdateSeasonPassInfo is called again. Scrolling moves the start index into the tier-sorted
 * reward list, and the same pooled rows are rebound to the rewards at that index.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Library;
using Library.Network.ClientPackets;
using Library.SystemModels;
using UserModels = Client.UserModels;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Window with a fixed 600x650 client area. Each control's location is computed in the
    /// constructor from ClientArea and from the control placed above it, so moving one control
    /// shifts every control chained below it.
    /// </summary>
    public sealed class SeasonPassDialog : DXWindow
    {
        public DXLabel SeasonNameLabel, DescriptionLabel, TimeRemainingLabel;
        public DXLabel ExperienceLabel, TierLabel, NextTierLabel;
        public DXControl ProgressBarBackground, ProgressBarFill;
        public DXButton PurchasePremiumButton, RefreshButton;
        public DXLabel PremiumPriceLabel;

        public DXVScrollBar RewardScrollBar;
        public SeasonPassRewardRow[] RewardRows;
        /// <summary>
        /// Size of the row pool. The constructor creates exactly this many rows, and
        /// UpdateRewardDisplay hides any rows beyond the number that fit in the view height.
        /// </summary>
        private const int MaxVisibleRows = 10;
        /// <summary>
        /// Vertical step between pooled rows. Each row is 38 pixels tall, which leaves a 2-pixel
        /// gap between rows.
        /// </summary>
        private const int RewardRowHeight = 40;
        /// <summary>
        /// Set once in the constructor and read again by UpdateRewardDisplay to recompute the view
        /// height, so both places derive the same visible row count.
        /// </summary>
        private int RewardStartY;

        // State
        public ClientSeasonPassInfo SeasonPass;
        /// <summary>
        /// Both fields are stored by UpdateSeasonPassInfo and read later by the purchase click
        /// handler and by UpdateRewardDisplay. Either field may be null, and every reader checks
        /// for that.
        /// </summary>
        public ClientUserSeasonPass UserProgress;

        public override UserModels.WindowType Type => UserModels.WindowType.SeasonPassBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public SeasonPassDialog()
        {
            TitleLabel.Text = "Season Pass";
            // The client size is set before any child is created, because every child location
            // below is derived from ClientArea.
            SetClientSize(new System.Drawing.Size(600, 650));
            Movable = true;

            SeasonNameLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 10, ClientArea.Y + 10),
                ForeColour = System.Drawing.Color.White,
                Font = new System.Drawing.Font(Config.FontName, 14F, System.Drawing.FontStyle.Bold),
                Text = "No Active Season"
            };

            DescriptionLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 10, SeasonNameLabel.Location.Y + 25),
                ForeColour = System.Drawing.Color.LightGray,
                AutoSize = true,
                Text = ""
            };

            TimeRemainingLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 10, DescriptionLabel.Location.Y + 20),
                ForeColour = System.Drawing.Color.Yellow,
                Text = ""
            };

            TierLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 10, TimeRemainingLabel.Location.Y + 35),
                ForeColour = System.Drawing.Color.White,
                Font = new System.Drawing.Font(Config.FontName, 12F, System.Drawing.FontStyle.Bold),
                Text = "Tier: 0"
            };

            ExperienceLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 200, TierLabel.Location.Y),
                ForeColour = System.Drawing.Color.White,
                Text = "Experience: 0 / 0"
            };

            ProgressBarBackground = new DXControl
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 10, TierLabel.Location.Y + 25),
                Size = new System.Drawing.Size(ClientArea.Width - 20, 20),
                BackColour = System.Drawing.Color.FromArgb(50, 50, 50),
                Border = true,
                BorderColour = System.Drawing.Color.Gray
            };

            // The fill is a child of the background at (0,0), so its width alone shows progress.
            // UpdateSeasonPassInfo sets that width as a fraction of the background width, from 0
            // up to the full bar.
            ProgressBarFill = new DXControl
            {
                Parent = ProgressBarBackground,
                Location = new System.Drawing.Point(0, 0),
                Size = new System.Drawing.Size(0, 20),
                BackColour = System.Drawing.Color.FromArgb(0, 150, 255),
                DrawTexture = true
            };

            NextTierLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 10, ProgressBarBackground.Location.Y + 25),
                ForeColour = System.Drawing.Color.LightGray,
                Text = "Next Tier: 0 XP"
            };

            PurchasePremiumButton = new DXButton
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 10, NextTierLabel.Location.Y + 30),
                Size = new System.Drawing.Size(150, 30),
                Label = { Text = "Purchase Premium" },
                ButtonType = ButtonType.SmallButton
            };
            // Re-checks the stored state at click time. Without an active season nothing is sent,
            // and if premium is already owned the player gets a chat hint instead. Otherwise the
            // packet is sent with no payload, so neither price nor currency goes with it.
            PurchasePremiumButton.MouseClick += (o, e) =>
            {
                if (SeasonPass == null || !SeasonPass.IsActive) return;
                if (UserProgress != null && UserProgress.PremiumPurchased)
                {
                    GameScene.Game.ReceiveChat("You already own the premium season pass!", MessageType.Hint);
                    return;
                }
                CEnvir.Enqueue(new SeasonPassPurchasePremium());
            };

            PremiumPriceLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(PurchasePremiumButton.Location.X + 160, PurchasePremiumButton.Location.Y + 8),
                ForeColour = System.Drawing.Color.Gold,
                Text = ""
            };

            RefreshButton = new DXButton
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.Right - 100, PurchasePremiumButton.Location.Y),
                Size = new System.Drawing.Size(80, 30),
                Label = { Text = "Refresh" },
                ButtonType = ButtonType.SmallButton
            };
            RefreshButton.MouseClick += (o, e) =>
            {
                // Only asks for fresh data. Nothing in this dialog is updated inside this handler.
                CEnvir.Enqueue(new SeasonPassRequestInfo());
            };

            var rewardHeader = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 10, PurchasePremiumButton.Location.Y + 45),
                ForeColour = System.Drawing.Color.White,
                Font = new System.Drawing.Font(Config.FontName, 11F, System.Drawing.FontStyle.Bold),
                Text = "Rewards:",
                IsControl = false
            };

            // The reward list starts 65 pixels below the purchase button. The wheel filter in the
            // constructor uses the same offset.
            RewardStartY = PurchasePremiumButton.Location.Y + 65;
            int viewHeight = ClientArea.Bottom - RewardStartY - 10;
            // Rows that fit are capped to the pool size. For example, a 250-pixel view gives 250 /
            // 40 = 6 rows, a 500-pixel view gives 12, which is capped to 10, and anything under 40
            // still gives 1.
            int visible = Math.Max(1, viewHeight / RewardRowHeight);
            visible = Math.Min(visible, MaxVisibleRows);

            // Starts with an empty range. UpdateRewardDisplay later sets MaxValue to the reward
            // count and VisibleSize to the row count.
            RewardScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.Right - 20, RewardStartY),
                Size = new System.Drawing.Size(14, viewHeight),
                VisibleSize = visible,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };

            // Rows are created once and rebound on every update, never created per reward. Each
            // row forwards its wheel events so scrolling still works while the pointer is over a
            // row.
            RewardRows = new SeasonPassRewardRow[MaxVisibleRows];
            for (int i = 0; i < MaxVisibleRows; i++)
            {
                RewardRows[i] = new SeasonPassRewardRow
                {
                    Parent = this,
                    Location = new System.Drawing.Point(ClientArea.X + 10, RewardStartY + (i * RewardRowHeight)),
                    Size = new System.Drawing.Size(ClientArea.Width - 35, 38),
                    Visible = false
                };

                RewardRows[i].MouseWheel += RewardScrollBar.DoMouseWheel;
            }

            // Any scroll value change rebinds the pooled rows to the new start index.
            RewardScrollBar.ValueChanged += (o, e) => UpdateRewardDisplay();

            // Forward mouse wheel events to the scrollbar
            MouseWheel += (o, e) =>
            {
                // Only forward if mouse is in reward area
                if (e.Location.Y >= (PurchasePremiumButton.Location.Y + 65))
                {
                    // Wheel events on the window itself scroll only when the pointer is at or
                    // below the top of the reward list.
                    RewardScrollBar.DoMouseWheel(o, e);
                }
            };
        }

        /// <summary>
        /// Stores both arguments first, so the click handlers and UpdateRewardDisplay see the new
        /// data. It then fills either the inactive placeholders or the live season values. Call it
        /// whenever new season or progress data arrives.
        /// </summary>
        public void UpdateSeasonPassInfo(ClientSeasonPassInfo seasonPass, ClientUserSeasonPass userProgress)
        {
            SeasonPass = seasonPass;
            UserProgress = userProgress;

            if (seasonPass == null || !seasonPass.IsActive)
            {
                SeasonNameLabel.Text = "No Active Season";
                DescriptionLabel.Text = "There is currently no active season pass.";
                TimeRemainingLabel.Text = "";
                ExperienceLabel.Text = "Experience: 0 / 0";
                TierLabel.Text = "Tier: 0";
                ProgressBarFill.Size = new System.Drawing.Size(0, 20);
                NextTierLabel.Text = "Next Tier: 0 XP";
                PremiumPriceLabel.Text = "";

                // Rows and the scrollbar are hidden here. UpdateRewardDisplay is not called on this
                // path, and it keeps them hidden while the season is inactive.
                foreach (var row in RewardRows)
                    row.Visible = false;
                RewardScrollBar.Visible = false;
                return;
            }

            SeasonNameLabel.Text = seasonPass.SeasonName;
            DescriptionLabel.Text = seasonPass.Description;

            // The shown unit depends on the time left. 2 days 5 hours shows "2 days, 5 hours", 3
            // hours 20 minutes shows "3 hours, 20 minutes", and under an hour only whole minutes
            // are shown, so 45 seconds shows "0 minutes". The casts truncate.
            if (seasonPass.TimeRemaining.TotalDays >= 1)
                TimeRemainingLabel.Text = $"Time Remaining: {(int)seasonPass.TimeRemaining.TotalDays} days, {seasonPass.TimeRemaining.Hours} hours";
            else if (seasonPass.TimeRemaining.TotalHours >= 1)
                TimeRemainingLabel.Text = $"Time Remaining: {(int)seasonPass.TimeRemaining.TotalHours} hours, {seasonPass.TimeRemaining.Minutes} minutes";
            else
                TimeRemainingLabel.Text = $"Time Remaining: {(int)seasonPass.TimeRemaining.TotalMinutes} minutes";

            if (userProgress != null)
            {
                TierLabel.Text = $"Tier: {userProgress.CurrentTier}";
                // N0 adds group separators for the current culture, for example 12345 becomes
                // "12,345".
                ExperienceLabel.Text = $"Experience: {userProgress.Experience:N0} / {userProgress.NextTierExperience:N0}";
                
                // For accurate progress tracking, we need to calculate the experience going from current tier to next tier
                // NextTierExperience is the total XP needed to reach the next tier
                // We need to calculate the experience range for the current tier
                
                // Get the experience needed for the current tier (the tier we're currently at)
                int currentTierRequiredExp = 0;
                if (seasonPass.Rewards != null && seasonPass.Rewards.Count > 0)
                {
                    // Find the experience requirement for the current tier
                    var sortedRewards = seasonPass.Rewards.OrderBy(r => r.Tier).ToList();
                    // Picks the highest tier, in tier order, whose requirement the player has met.
                    // This is the current tier's floor only if RequiredExperience rises with Tier.
                    // Example: tiers 1/2/3 need 100/300/600 and Experience is 350, so tier 2 is
                    // chosen and the floor is 300. With no tier met, the floor stays 0.
                    var currentRewardTier = sortedRewards.LastOrDefault(r => userProgress.Experience >= r.RequiredExperience);
                    if (currentRewardTier != null)
                    {
                        currentTierRequiredExp = currentRewardTier.RequiredExperience;
                    }
                }
                
                // Calculate the experience needed for this tier (from current tier to next tier)
                int currentTierExperienceNeeded = userProgress.NextTierExperience - currentTierRequiredExp;
                int currentProgressInTier = userProgress.Experience - currentTierRequiredExp;
                
                // The clamp keeps the fill inside the bar when Experience is below the floor or
                // past the next tier. A span of zero or less goes to the branches below, which
                // avoids dividing by zero.
                if (currentTierExperienceNeeded > 0)
                {
                    // Calculate progress percentage for current tier
                    float progress = Math.Min(1.0f, Math.Max(0.0f, (float)currentProgressInTier / currentTierExperienceNeeded));
                    int progressWidth = (int)(ProgressBarBackground.Size.Width * progress);
                    ProgressBarFill.Size = new System.Drawing.Size(progressWidth, 20);
                }
                else if (userProgress.NextTierExperience > 0 && userProgress.Experience >= userProgress.NextTierExperience)
                {
                    // At max tier
                    ProgressBarFill.Size = new System.Drawing.Size(ProgressBarBackground.Size.Width, 20);
                }
                else if (userProgress.NextTierExperience == 0)
                {
                    // At max tier with no next tier
                    ProgressBarFill.Size = new System.Drawing.Size(ProgressBarBackground.Size.Width, 20);
                }
                else
                {
                    // Still at tier 0 or leveling
                    ProgressBarFill.Size = new System.Drawing.Size(0, 20);
                }
                
                // Shows the total XP target for the next tier, not the remaining amount.
                NextTierLabel.Text = $"Next Tier: {userProgress.NextTierExperience:N0} XP";
            }
            else
            {
                TierLabel.Text = "Tier: 0";
                ExperienceLabel.Text = "Experience: 0 / 0";
                ProgressBarFill.Size = new System.Drawing.Size(0, 20);
                NextTierLabel.Text = "Next Tier: 0 XP";
            }

            // Both branches set every premium control. This matters because the same dialog may
            // have shown the opposite state on an earlier call.
            if (userProgress != null && userProgress.PremiumPurchased)
            {
                PurchasePremiumButton.Enabled = false;
                PurchasePremiumButton.Label.Text = "Premium Owned";
                PremiumPriceLabel.Text = "";
            }
            else
            {
                PurchasePremiumButton.Enabled = true;
                PurchasePremiumButton.Label.Text = "Purchase Premium";
                
                // Determine currency name from enum
                string currencyName;
                // The three known currencies get spaced display names. Any other value falls back
                // to its enum name.
                switch (seasonPass.PremiumCurrency)
                {
                    case Currency.Gold:
                        currencyName = "Gold";
                        break;
                    case Currency.GameGold:
                        currencyName = "Game Gold";
                        break;
                    case Currency.HuntGold:
                        currencyName = "Hunt Gold";
                        break;
                    default:
                        currencyName = seasonPass.PremiumCurrency.ToString();
                        break;
                }
                PremiumPriceLabel.Text = $"Price: {seasonPass.PremiumPrice:N0} {currencyName}";
            }

            // Called last, so the rows read the SeasonPass and UserProgress that were just stored.
            UpdateRewardDisplay();
        }

        /// <summary>
        /// Rebinds the row pool to the rewards at the current scroll position, sorted by tier. A
        /// null reward list or an inactive season hides every row and the scrollbar.
        /// </summary>
        private void UpdateRewardDisplay()
        {
            if (SeasonPass?.Rewards == null || !SeasonPass.IsActive)
            {
                foreach (var row in RewardRows)
                    row.Visible = false;
                RewardScrollBar.MaxValue = 0;
                RewardScrollBar.Visible = false;
                return;
            }

            var sortedRewards = SeasonPass.Rewards.OrderBy(r => r.Tier).ToList();
            int totalRewards = sortedRewards.Count;
            // The same calculation as in the constructor, so this row count matches the
            // scrollbar's initial VisibleSize.
            int viewHeight = ClientArea.Bottom - RewardStartY - 10;
            int visibleRows = Math.Max(1, viewHeight / RewardRowHeight);
            visibleRows = Math.Min(visibleRows, MaxVisibleRows);

            RewardScrollBar.VisibleSize = visibleRows;
            // The range is the full reward count, and the bar appears only when there are more
            // rewards than rows. For example, 15 rewards with 10 rows shows the bar, while 8
            // rewards hides it.
            RewardScrollBar.MaxValue = totalRewards;
            RewardScrollBar.Visible = totalRewards > visibleRows;

            // Pulls the start index back when the list no longer reaches the end of the view. For
            // example, with a value of 8, 10 rows and 15 rewards, 8 + 10 > 15, so the value
            // becomes 5 and the last page is full. With fewer rewards than rows the value becomes
            // 0.
            if (RewardScrollBar.Value + visibleRows > totalRewards)
            {
                RewardScrollBar.Value = Math.Max(0, totalRewards - visibleRows);
            }

            int startIndex = RewardScrollBar.Value;
            
            // Row i shows reward startIndex + i. Rows past the end of the list are hidden.
            for (int i = 0; i < visibleRows; i++)
            {
                int rewardIndex = startIndex + i;
                
                if (rewardIndex < sortedRewards.Count)
                {
                    var reward = sortedRewards[rewardIndex];
                    // Claims are matched by tier and premium flag. A missing UserProgress or claim
                    // list counts as unclaimed. canClaim checks only experience, and the row adds
                    // the tier check.
                    bool isClaimed = UserProgress?.ClaimedRewardTiers?.Any(c => c.Tier == reward.Tier && !c.IsPremium) ?? false;
                    bool isPremiumClaimed = UserProgress?.ClaimedRewardTiers?.Any(c => c.Tier == reward.Tier && c.IsPremium) ?? false;
                    bool canClaim = UserProgress != null && UserProgress.Experience >= reward.RequiredExperience;
                    bool hasPremium = UserProgress?.PremiumPurchased ?? false;

                    // Without progress data the current tier is 0, so no reward counts as reached.
                    RewardRows[i].UpdateReward(reward, isClaimed, isPremiumClaimed, canClaim, hasPremium, UserProgress?.CurrentTier ?? 0);
                    RewardRows[i].Visible = true;
                }
                else
                {
                    RewardRows[i].Visible = false;
                }
            }

            // Rows beyond the number that fit stay hidden even if there are more rewards.
            for (int i = visibleRows; i < MaxVisibleRows; i++)
            {
                RewardRows[i].Visible = false;
            }
        }

        /// <summary>
        /// The base disposal runs first. The pooled controls are then released and their fields set
        /// to null, and the IsDisposed checks skip any control that is already disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (RewardScrollBar != null)
                {
                    if (!RewardScrollBar.IsDisposed) RewardScrollBar.Dispose();
                    RewardScrollBar = null;
                }

                if (RewardRows != null)
                {
                    for (int i = 0; i < RewardRows.Length; i++)
                    {
                        if (RewardRows[i] != null)
                        {
                            if (!RewardRows[i].IsDisposed) RewardRows[i].Dispose();
                            RewardRows[i] = null;
                        }
                    }
                    RewardRows = null;
                }
            }
        }
    }

    /// <summary>
    /// One reusable reward row. The dialog creates ten of them and rebinds each one through
    /// UpdateReward as the list scrolls.
    /// </summary>
    public sealed class SeasonPassRewardRow : DXControl
    {
        public DXLabel TierLabel;
        public DXLabel RewardLabel;
        public DXButton ClaimFreeButton;
        public DXButton ClaimPremiumButton;
        public DXItemCell FreeRewardCell;
        public DXItemCell PremiumRewardCell;
        
        /// <summary>
        /// The reward bound most recently. The claim handlers read it at click time, so a click
        /// sends the tier the row currently shows, even after scrolling.
        /// </summary>
        private ClientSeasonPassReward Reward;

        public SeasonPassRewardRow()
        {
            // The claim buttons below take their X positions from this width while the constructor
            // runs, giving 380 and 480.
            Size = new System.Drawing.Size(580, 38);
            DrawTexture = true;
            BackColour = System.Drawing.Color.FromArgb(30, 30, 30);

            TierLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(5, 5),
                ForeColour = System.Drawing.Color.White,
                Font = new System.Drawing.Font(Config.FontName, 10F, System.Drawing.FontStyle.Bold),
                Text = "Tier 0",
                IsControl = false
            };

            // Create cells and set ReadOnly property BEFORE creating item
            FreeRewardCell = new DXItemCell
            {
                Parent = this,
                Location = new System.Drawing.Point(80, 4),
                Size = new System.Drawing.Size(35, 30),
                Border = true,
                BorderColour = System.Drawing.Color.Gray,
                ItemGrid = new ClientUserItem[1],
                Slot = 0,
                ReadOnly = true
            };

            PremiumRewardCell = new DXItemCell
            {
                Parent = this,
                Location = new System.Drawing.Point(120, 4),
                Size = new System.Drawing.Size(35, 30),
                Border = true,
                BorderColour = System.Drawing.Color.Gold,
                ItemGrid = new ClientUserItem[1],
                Slot = 0,
                ReadOnly = true
            };

            RewardLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(165, 5),
                ForeColour = System.Drawing.Color.LightGray,
                AutoSize = true,
                Text = "",
                IsControl = false
            };

            ClaimFreeButton = new DXButton
            {
                Parent = this,
                Location = new System.Drawing.Point(Size.Width - 200, 5),
                Size = new System.Drawing.Size(90, 28),
                Label = { Text = "Claim Free" },
                ButtonType = ButtonType.SmallButton
            };
            // Sends the shown tier as a free claim. Clicks made before any reward is bound send
            // nothing.
            ClaimFreeButton.MouseClick += (o, e) =>
            {
                if (Reward != null)
                {
                    CEnvir.Enqueue(new SeasonPassClaimReward
                    {
                        Tier = Reward.Tier,
                        IsPremium = false
                    });
                }
            };

            ClaimPremiumButton = new DXButton
            {
                Parent = this,
                Location = new System.Drawing.Point(Size.Width - 100, 5),
                Size = new System.Drawing.Size(90, 28),
                Label = { Text = "Claim Premium" },
                ButtonType = ButtonType.SmallButton
            };
            // The same as the free claim, but with IsPremium set to true.
            ClaimPremiumButton.MouseClick += (o, e) =>
            {
                if (Reward != null)
                {
                    CEnvir.Enqueue(new SeasonPassClaimReward
                    {
                        Tier = Reward.Tier,
                        IsPremium = true
                    });
                }
            };
        }

        /// <summary>
        /// Rebuilds the whole row from its arguments, because the row may have shown another reward
        /// before. It builds the item cells, then the text, then the button states and colours.
        /// </summary>
        public void UpdateReward(ClientSeasonPassReward reward, bool isClaimed, bool isPremiumClaimed, bool canClaim, bool hasPremium, int currentTier)
        {
            Reward = reward;
            TierLabel.Text = $"Tier {reward.Tier}";
            // A reward with no item or gold, or whose item is not found, shows an empty cell, not
            // the last reward's item.
            FreeRewardCell.Item = null;
            PremiumRewardCell.Item = null;

            // Free reward
            if (reward.FreeRewardItemIndex > 0)
            {
                // The item is looked up by Index, and the first match wins, using the stated item
                // count. An item takes precedence over gold in the cell. Gold still shows in the
                // text built below.
                var itemInfo = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == reward.FreeRewardItemIndex);
                if (itemInfo != null)
                {
                    var item = new ClientUserItem(itemInfo, reward.FreeRewardItemCount);
                    FreeRewardCell.Item = item;
                }
            }
            else if (reward.FreeRewardGold > 0)
            {
                // Create a gold item placeholder for display
                var goldItemInfo = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Effect == ItemEffect.Gold);
                if (goldItemInfo != null)
                {
                    var goldItem = new ClientUserItem(goldItemInfo, reward.FreeRewardGold);
                    FreeRewardCell.Item = goldItem;
                }
            }

            // Premium reward
            if (reward.PremiumRewardItemIndex > 0)
            {
                var itemInfo = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == reward.PremiumRewardItemIndex);
                if (itemInfo != null)
                {
                    var item = new ClientUserItem(itemInfo, reward.PremiumRewardItemCount);
                    PremiumRewardCell.Item = item;
                }
            }
            else if (reward.PremiumRewardGold > 0)
            {
                var goldItemInfo = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Effect == ItemEffect.Gold);
                if (goldItemInfo != null)
                {
                    var goldItem = new ClientUserItem(goldItemInfo, reward.PremiumRewardGold);
                    PremiumRewardCell.Item = goldItem;
                }
            }

            // Build reward text
            string rewardText = "";
            // Only gold and the title appear as text, since item rewards show only in the cells.
            // For example, free 1000 gold, premium 5000 gold and a title give "1,000 Gold / 5,000
            // Gold (Premium) / Title: …".
            if (reward.FreeRewardGold > 0)
                rewardText += $"{reward.FreeRewardGold:N0} Gold";
            if (reward.PremiumRewardGold > 0)
                rewardText += (rewardText.Length > 0 ? " / " : "") + $"{reward.PremiumRewardGold:N0} Gold (Premium)";
            if (!string.IsNullOrEmpty(reward.TitleReward))
                rewardText += (rewardText.Length > 0 ? " / " : "") + $"Title: {reward.TitleReward}";

            RewardLabel.Text = rewardText;

            // Update free button based on current tier
            var tierReached = currentTier >= reward.Tier;
            // A tier counts as reached only when both the tier number and the experience check
            // pass. A premium-only reward has no free claim.
            ClaimFreeButton.Enabled = !isClaimed && tierReached && canClaim && !reward.IsPremiumOnly;
            // A claimed reward shows "Claimed" and is also disabled by the line above.
            ClaimFreeButton.Label.Text = isClaimed ? "Claimed" : "Claim Free";

            // Update premium button
            ClaimPremiumButton.Enabled = !isPremiumClaimed && tierReached && canClaim && hasPremium;
            // The label has three states: "Claimed", "Claim Premium" when premium is owned, and
            // "Premium Only" otherwise.
            ClaimPremiumButton.Label.Text = isPremiumClaimed ? "Claimed" : (hasPremium ? "Claim Premium" : "Premium Only");
            // The button is hidden only for a premium-only reward when the player lacks premium.
            // Such a row then shows just a disabled Claim Free button.
            ClaimPremiumButton.Visible = !reward.IsPremiumOnly || hasPremium;

            // Update colors based on tier reached
            if (!tierReached)
            {
                BackColour = System.Drawing.Color.FromArgb(20, 20, 20);
                ForeColour = System.Drawing.Color.Gray;
            }
            else
            {
                BackColour = System.Drawing.Color.FromArgb(30, 30, 30);
                ForeColour = System.Drawing.Color.White;
            }
        }
    }
}
