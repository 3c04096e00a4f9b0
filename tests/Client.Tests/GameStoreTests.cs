/*
 * Tests the game store dialog through its controls: search, folder and tag filters, sorting, price
 * totals, buying, gifting and favourites. Purchases go to the server and are awaited with
 * GameSession.PumpUntil. Filtering, sorting and price updates happen in the client and are
 * asserted right away. The helpers read the visible rows for clicks, and the full
 * StoreSearchResults list to check what a filter or sort left.
 */
using System.Linq;
using Client.Controls;
using Client.Scenes;
using Client.Scenes.Views;
using Library;
using Xunit;

namespace Client.Tests
{
    public class GameStoreTests
    {
        private static GameStoreDialog Open()
        {
            GameSession.Click(GameSession.MenuButton("Game Store"));
            return GameScene.Game.GameStoreBox;
        }

        /// <summary>
        /// Single throws unless exactly one visible row shows the name.
        /// </summary>
        private static GameStoreRow Row(GameStoreDialog store, string name) => store.StoreRows.Single(r => r.Visible && r.NameLabel.Text == name);

        /// <summary>
        /// Reads the filtered result list, not the rows, so the names include items scrolled out of
        /// view.
        /// </summary>
        private static string[] Names(GameStoreDialog store) => store.StoreSearchResults.Select(x => x.Item.ItemName).ToArray();

        /// <summary>
        /// Folder labels carry two leading characters before their text, which are cut off before
        /// comparing. A label shorter than two characters would throw.
        /// </summary>
        private static void Folder(GameStoreDialog store, string text) =>
            GameSession.Click(store.FolderTree.Controls.OfType<DXButton>().Single(b => b.Label.Text.Substring(2) == text));

        [Fact]
        public void ASearchedItemBoughtWithHuntGoldReachesTheInventoryAndLowersTheBalance()
        {
            using (new GameSession())
            {
                // Waiting for 20 potions first makes the later 23 show exactly the 3 bought.
                GameSession.PumpUntil(() => GameSession.Held("Health Potion") == 20);
                GameStoreDialog store = Open();
                Assert.Equal(1500, store.HuntGoldBox.Value);

                store.SearchBox.TextBox.Text = "potion";
                GameSession.Click(store.SearchButton);
                // The search is case-insensitive: "potion" matches both potions.
                Assert.Equal(new[] { "Health Potion", "Mana Potion" }, store.StoreRows.Where(r => r.Visible).Select(r => r.NameLabel.Text));

                store.UseHuntGoldBox.Checked = true;
                GameSession.Click(Row(store, "Health Potion"));
                store.BuyCountBox.Value = 3;
                // 3 at a hunt gold price of 50 is 150, which matches the drop from 1,500 to 1,350
                // below.
                Assert.Equal("150", store.StoreBuyTotalBox.TextBox.Text);
                GameSession.Click(store.BuyButton);

                GameSession.PumpUntil(() => GameSession.Held("Health Potion") == 23);
                GameSession.PumpUntil(() => store.HuntGoldBox.Value == 1350);
                Assert.Equal(1350, GameScene.Game.User.HuntGold);
                GameSession.PumpUntil(() => store.TopItems.Count == 1);
                Assert.Contains("Health Potion", GameSession.Texts(store).Last());
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You bought 3 x Health Potion."));
                // All the potions held are in the first inventory cell as one stack.
                Assert.Equal(GameSession.Held("Health Potion"), GameScene.Game.InventoryBox.Grid.Grid[0].Item.Count);
            }
        }

        [Fact]
        public void AGameGoldBuyIsRefusedWhileUnpaidAndAcceptedOnceTheCharacterHasGameGold()
        {
            using (GameSession session = new GameSession())
            {
                GameStoreDialog store = Open();
                GameSession.Click(Row(store, "Iron Sword"));
                GameSession.Click(store.BuyButton);
                // Without Game Gold the buy is refused and no sword arrives.
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You do not have enough Game Gold"));
                Assert.Equal(0, GameSession.Held("Iron Sword"));

                // Game Gold is set directly on the server's character. Selecting another row first
                // checks that the selection moves back to the sword, whose purchase leaves 800
                // minus 500, which is 300.
                session.Server.Character.GameGold = 800;
                GameSession.Click(Row(store, "Fishing Pole"));
                GameSession.Click(Row(store, "Iron Sword"));
                GameSession.Click(store.BuyButton);
                GameSession.PumpUntil(() => GameSession.Held("Iron Sword") == 1);
                GameSession.PumpUntil(() => store.GameGoldBox.Value == 300);

                DXButton buyGameGold = store.Controls.SelectMany(c => c.Controls).OfType<DXButton>().Single(b => b.Label.Text == "Buy Game Gold");
                Assert.True(buyGameGold.Enabled);
                GameSession.Click(buyGameGold);
                DXMessageBox box = GameScene.Game.Controls.OfType<DXMessageBox>().Single();
                Assert.Contains("Do you want to continue?", GameSession.Texts(box).Single(t => t.Length > 20));
                GameSession.Click(box.YesButton);
                // Confirming the Buy Game Gold prompt closes it.
                Assert.True(box.IsDisposed);
            }
        }

        [Fact]
        public void AGiftNeedsANameAndAKnownPlayer()
        {
            using (new GameSession())
            {
                GameStoreDialog store = Open();
                store.UseHuntGoldBox.Checked = true;
                GameSession.Click(Row(store, "Mana Potion"));

                GameSession.Click(store.GiftButton);
                DXInputWindow window = GameScene.Game.Controls.OfType<DXInputWindow>().Single();
                // Confirming an empty name closes the window without sending anything, and the
                // gift button stays usable.
                GameSession.Click(window.ConfirmButton);
                Assert.True(window.IsDisposed);
                Assert.True(store.GiftButton.Enabled);

                GameSession.Click(store.GiftButton);
                window = GameScene.Game.Controls.OfType<DXInputWindow>().Single();
                // The padded name is trimmed in the reply, and a failed gift spends no hunt gold.
                window.ValueTextBox.TextBox.Text = " Nobody ";
                GameSession.Click(window.ConfirmButton);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("There is no player named Nobody."));
                Assert.Equal(1500, GameScene.Game.User.HuntGold);

                GameSession.Click(Row(store, "Health Potion"));
                GameSession.Click(store.GiftButton);
                window = GameScene.Game.Controls.OfType<DXInputWindow>().Single();
                // The lowercase name resolves to the player Mira, and the gift costs the 50 hunt
                // gold of one potion.
                window.ValueTextBox.TextBox.Text = "mira";
                GameSession.Click(window.ConfirmButton);
                GameSession.PumpUntil(() => store.HuntGoldBox.Value == 1450);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You gifted 1 x Health Potion to Mira."));
            }
        }

        [Fact]
        public void TheStarTogglesAFavouriteThroughTheServerAndItsFolderFollows()
        {
            using (new GameSession())
            {
                GameStoreDialog store = Open();
                GameStoreRow row = Row(store, "Pet Egg");
                Assert.Equal("Add Favourite", row.FavouriteImage.Hint);

                GameSession.Click(row.FavouriteImage);
                // The hint only changes once the server answers, so the loop waits for it.
                GameSession.PumpUntil(() => row.FavouriteImage.Hint == "Remove Favourite");
                Folder(store, "Favourites");
                Assert.Equal(new[] { "Pet Egg" }, Names(store));

                GameSession.Click(Row(store, "Pet Egg").FavouriteImage);
                GameSession.PumpUntil(() => store.Favourites.Count == 0);
                Assert.Empty(Names(store));
                // Removing the last favourite empties the list and removes the Favourites folder
                // from the tree.
                Assert.DoesNotContain(store.FolderTree.Controls.OfType<DXButton>(), b => b.Label.Text.EndsWith("Favourites"));
            }
        }

        [Fact]
        public void FoldersTagsTypesAndSearchTextFilterTheList()
        {
            using (new GameSession())
            {
                GameStoreDialog store = Open();
                // With no filter, all 12 items are listed.
                Assert.Equal(12, Names(store).Length);

                // Starts from All Items so that no earlier filter is still applied.
                Folder(store, "All Items");
                Folder(store, "Consumables");
                Assert.Equal(new[] { "Health Potion", "Mana Potion", "Pet Egg", "Ruby Gem", "Town Teleport Scroll" }, Names(store));
                Folder(store, "Potion");
                Assert.Equal(new[] { "Health Potion", "Mana Potion" }, Names(store));
                Folder(store, "Cosmetics");
                Assert.Equal(new[] { "Dragon Mount Token", "Festive Costume", "Phoenix Wings" }, Names(store));

                Folder(store, "Categories");
                Assert.Equal(9, Names(store).Length);
                Folder(store, "festive");
                // The tag "festive" leaves a single item out of the 9 under Categories.
                Assert.Equal(new[] { "Festive Costume" }, Names(store));

                Folder(store, "New Items");
                Assert.Equal(10, Names(store).Length);
                Assert.DoesNotContain("Health Potion", Names(store));

                // The search applies inside the New Items folder: uppercase "RING" finds only
                // Silver Ring, and an empty search brings back that folder's 10 items.
                store.SearchBox.TextBox.Text = "RING";
                GameSession.Click(store.SearchButton);
                Assert.Equal(new[] { "Silver Ring" }, Names(store));
                store.SearchBox.TextBox.Text = "";
                GameSession.Click(store.SearchButton);
                Assert.Equal(10, Names(store).Length);

                Assert.Equal("(N/A)", Row(store, "Dragon Mount Token").PriceLabel.Text);
            }
        }

        [Fact]
        public void EachSortOrdersTheList()
        {
            using (new GameSession())
            {
                GameStoreDialog store = Open();
                // Uses the same rule as the sorts: the hunt gold price when that currency is
                // chosen and the price is above 0, otherwise Price.
                int[] Prices() => store.StoreSearchResults.Select(x => store.UseHuntGoldBox.Checked && x.HuntGoldPrice > 0 ? x.HuntGoldPrice : x.Price).ToArray();

                // The default order is by name.
                Assert.Equal(Names(store).OrderBy(x => x), Names(store));
                store.SortBox.SelectedItem = MarketPlaceStoreSort.PriceHighLow;
                Assert.Equal(Prices().OrderByDescending(x => x), Prices());
                // Dragon Mount Token has the highest Price, even though its label reads (N/A).
                Assert.Equal("Dragon Mount Token", Names(store)[0]);

                store.UseHuntGoldBox.Checked = true;
                store.SortBox.SelectedItem = MarketPlaceStoreSort.PriceLowHigh;
                Assert.Equal(Prices().OrderBy(x => x), Prices());
                Assert.Equal(50, Prices()[0]);
                Assert.Equal(5000, Prices().Last());

                // Indexes 11 and 4 are marked as favourites. FavouriteFirst puts their items ahead
                // of the rest.
                store.SetFavourites(new[] { 11, 4 });
                store.SortBox.SelectedItem = MarketPlaceStoreSort.FavouriteFirst;
                Assert.Equal(new[] { "Fishing Pole", "Iron Sword", "Dragon Mount Token" }, Names(store).Take(3));
            }
        }

        [Fact]
        public void ThePriceAndTotalFollowTheCountTheCurrencyAndTheSelection()
        {
            using (new GameSession())
            {
                GameStoreDialog store = Open();
                Assert.False(store.BuyButton.Enabled);
                GameSession.Click(Row(store, "Pet Egg"));
                // Pet Egg costs 250 in Game Gold. A count of 4 gives 1,000, a count of 0 is raised
                // to 1, and 50 gives 2,500.
                Assert.Equal(250, store.BuyPriceBox.Value);

                store.BuyCountBox.ValueTextBox.TextBox.Text = "4";
                Assert.Equal("1,000", store.StoreBuyTotalBox.TextBox.Text);
                store.BuyCountBox.ValueTextBox.TextBox.Text = "0";
                Assert.Equal(1, store.BuyCountBox.Value);
                Assert.Equal("250", store.StoreBuyTotalBox.TextBox.Text);
                store.BuyCountBox.Value = 50;
                Assert.Equal("2,500", store.StoreBuyTotalBox.TextBox.Text);

                store.UseHuntGoldBox.Checked = true;
                Assert.Equal("H. Gold:", store.StoreBuyPriceLabel.Text);
                // In hunt gold, 50 Pet Eggs total 8,000, or 160 each.
                Assert.Equal("8,000", store.StoreBuyTotalBox.TextBox.Text);

                GameSession.Click(Row(store, "Dragon Mount Token"));
                Assert.False(store.BuyButton.Enabled);

                // Picks the second row by position. Scrolling afterwards clears the selection and
                // disables Buy.
                GameSession.Click(store.StoreRows[1]);
                Assert.True(store.BuyButton.Enabled);
                store.StoreScrollBar.Value = 3;
                Assert.Null(store.SelectedStoreRow);
                Assert.False(store.BuyButton.Enabled);
            }
        }
    }
}
