/*
 * Shows one 345×40 game store listing: an item cell, the item name, a gold price, an optional
 * hunt-gold price and a favourite button. Assigning StoreInfo runs OnStoreInfoChanged, which fills
 * every child control and ends with RefreshFavourite. Favourite state is read from the game store
 * box's Favourites collection, so clicking the button only queues a toggle packet and the button's
 * look changes on a later RefreshFavourite call.
 */
using System;
using System.Drawing;
using System.Linq;
using Client.Controls;
using Client.Envir;
using Library;
using Library.Network.ClientPackets;
using Library.SystemModels;
using MirDB;

namespace Client.Scenes.Views
{
    public sealed class GameStoreRow : DXControl
    {
        /// <summary>
        /// Backing field for Selected; it starts false, which matches the unselected colour the
        /// constructor sets.
        /// </summary>
        private bool _Selected;
        public bool Selected
        {
            get { return _Selected; }
            set
            {
                // Assigning the current value again returns early, so the background colour is
                // only rewritten on a real change.
                if (_Selected == value) return;

                _Selected = value;

                BackColour = value ? Color.FromArgb(80, 80, 125) : Color.FromArgb(25, 20, 0);
            }
        }

        private StoreInfo _StoreInfo;
        public StoreInfo StoreInfo
        {
            get { return _StoreInfo; }
            set
            {
                // When the new value equals the current one, OnStoreInfoChanged is skipped, so
                // reassigning the same entry does not refresh the row.
                if (_StoreInfo == value) return;

                _StoreInfo = value;

                OnStoreInfoChanged();
            }
        }

        public DXItemCell ItemCell;
        public DXLabel NameLabel, PriceLabel, HuntPriceLabel, PriceLabelLabel, HuntPriceLabelLabel;
        public DXButton FavouriteImage;

        public GameStoreRow()
        {
            Size = new Size(345, 40);
            DrawTexture = true;
            BackColour = Color.FromArgb(25, 20, 0);

            // (40 - 36) / 2 gives 2 for both X and Y, leaving a 2-pixel margin around a 36-pixel
            // cell; the cell reads its item from slot 0 of its own one-element grid.
            ItemCell = new DXItemCell
            {
                Parent = this,
                Location = new Point((Size.Height - 36) / 2, (Size.Height - 36) / 2),
                FixedBorder = true,
                Border = true,
                ReadOnly = true,
                ItemGrid = new ClientUserItem[1],
                Slot = 0,
                FixedBorderColour = true,
                ShowCountLabel = false,
            };

            // The name and price labels start at the cell's right edge, so they move with the
            // cell.
            NameLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ItemCell.Location.X + ItemCell.Size.Width, 4),
                IsControl = false
            };

            PriceLabelLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ItemCell.Location.X + ItemCell.Size.Width, 20),
                Text = "GG:",
                ForeColour = Color.White,
                IsControl = false
            };

            //Gold Price
            PriceLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(PriceLabelLabel.Location.X + 28, 20),
                IsControl = false
            };

            HuntPriceLabelLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(200, 20),
                Text = "HG:",
                ForeColour = Color.White,
                IsControl = false
            };

            HuntPriceLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(228, 20),
                IsControl = false
            };

            FavouriteImage = new DXButton
            {
                LibraryFile = LibraryFile.GameInter,
                Index = 6570,
                Parent = this,
                Hint = "Add Favourite"
            };
            // Set after the initializer so the button's size at that point is used: this
            // right-aligns it 6 pixels from the row's edge and centres it vertically.
            FavouriteImage.Location = new Point(Size.Width - FavouriteImage.Size.Width - 6, (Size.Height - FavouriteImage.Size.Height) / 2);
            FavouriteImage.MouseClick += (o, e) =>
            {
                // Does nothing while the row is empty or in observer mode; otherwise it sends only
                // the entry's Index and leaves the favourite state to RefreshFavourite.
                if (StoreInfo == null || GameScene.Game.Observer) return;
                CEnvir.Enqueue(new GameStoreFavouriteToggle { Index = StoreInfo.Index });
            };
        }

        private void OnStoreInfoChanged()
        {
            // The row hides itself when there is no entry or the entry has no item, and the rest
            // of the method is skipped.
            Visible = StoreInfo?.Item != null;  

            if (StoreInfo?.Item == null) return;

            // Shown items are always Locked; Expirable is added only when Duration is non-zero.
            // For example, a Duration of 3600 gives a one-hour ExpireTime.
            UserItemFlags flags = UserItemFlags.Locked;

            TimeSpan duration = TimeSpan.FromSeconds(StoreInfo.Duration);

            if (duration != TimeSpan.Zero) flags |= UserItemFlags.Expirable;

            ItemCell.Item = new ClientUserItem(StoreInfo.Item, 1)
            {
                Flags = flags,
                ExpireTime = duration,
            };

            ItemCell.RefreshItem();

            NameLabel.Text = StoreInfo.Item.ItemName;
            // The "#,##0" format groups thousands, so 1234567 shows as "1,234,567" in an English
            // culture. Unavailable entries show "(N/A)" instead.
            PriceLabel.Text = StoreInfo.Available ? StoreInfo.Price.ToString("#,##0") : "(N/A)" ;

            // The hunt-gold caption and value are shown only for a non-zero HuntGoldPrice. The
            // Price fallback below therefore fills a label that stays hidden.
            HuntPriceLabel.Visible = StoreInfo.HuntGoldPrice != 0;
            HuntPriceLabelLabel.Visible = StoreInfo.HuntGoldPrice != 0;

            HuntPriceLabel.Text = (StoreInfo.HuntGoldPrice == 0 ? StoreInfo.Price : StoreInfo.HuntGoldPrice).ToString("#,##0");
            if (!StoreInfo.Available) HuntPriceLabel.Text = "(N/A)";

            RefreshFavourite();
        }

        public void RefreshFavourite()
        {
            // False when there is no entry, or when the game or its store box is null; the "==
            // true" turns the nullable result of the null-conditional chain into a plain bool.
            bool isFavourite = StoreInfo != null && GameScene.Game?.GameStoreBox?.Favourites.Contains(StoreInfo.Index) == true;

            FavouriteImage.Hint = isFavourite ? "Remove Favourite" : "Add Favourite";
            FavouriteImage.ForeColour = isFavourite ? Color.Gold : Color.White;
        }
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first; the child controls are disposed only on an explicit
            // dispose, and each one is null-checked.
            base.Dispose(disposing);

            if (!disposing) return;

            ItemCell?.Dispose();
            NameLabel?.Dispose();
            PriceLabel?.Dispose();
            HuntPriceLabel?.Dispose();
            PriceLabelLabel?.Dispose();
            HuntPriceLabelLabel?.Dispose();
            FavouriteImage?.Dispose();
        }
    }
}
