using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LanteTra.UI;
using DB.Chest;
using DB.Progress;
using DB.GUI.Garage;
using DB.GUI.Garage.Storage;
using DB.GUI.Garage.Storage.Chests;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the storage (chests, boosters) and the premium shop, from a player in the garage
	public class StorageTests
	{
		// a player past the career intro (GameBagin done), in the garage; sections: the save's own keys
		static void StartInGarage(string sections)
		{
			GameRun.StartWithSave("{\"common\":{\"version\":1015},\"quest\":{\"list\":[],\"compl\":[2]}," + sections + "}");
			Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.OwnerGarage>() != null));
			toolkit = null;
			DB.Events.Manager.onGarageToolkitChanged += e => toolkit = e.toolkit;
		}

		static Toolkit toolkit;

		static List<T> All<T>(Element e, List<T> found = null) where T : Element
		{
			found = found ?? new List<T>();
			if (e is T) { found.Add((T)e); }
			for (var c = e.firstChild; c != null; c = c.nextElement) { All(c, found); }
			return found;
		}

		static T First<T>(Element e) where T : Element
		{
			return All<T>(e)[0];
		}

		// the bottom bar's storage, then one of its partitions (0 chests, 1 boosters)
		static T OpenStorage<T>(int partition) where T : Toolkit
		{
			GameRun.Tap(GameRun.Find("storage"));
			Assert.True(GameRun.RunUntil(() => toolkit is StorageTB, 5));
			GameRun.RunUntil(() => false, 1);
			GameRun.Tap(All<PartitionSelector>(toolkit.container)[partition]);
			Assert.True(GameRun.RunUntil(() => toolkit is T, 5));
			return (T)toolkit;
		}

		// once the element is laid out; a button's action runs on a timer after the finger is up
		static bool TapUntil(Element e, Func<bool> done)
		{
			GameRun.RunUntil(() => e.v2Size.x > 0, 5);
			GameRun.Tap(e);
			return GameRun.RunUntil(done, 10);
		}

		// the game's own developer reports (DevTools keeps the last ones)
		static bool Reported(string header)
		{
			var reports = (LanteTra.UI.Report[])typeof(LanteTra.Develop.DevTools).GetField("reports", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			return Array.Exists(reports, r => r != null && r.header.StartsWith(header));
		}

		static Element root
		{
			get { return LanteTra.UI.GUI.active.rootNode; }
		}

		static void OpenShopPartition(int index)
		{
			GameRun.Tap(All<DB.GUI.PremiumShop.PartitionSelector>(root)[index]);
			GameRun.RunUntil(() => false, 1);
		}

		// a small chest in a slot is opened, boosted by an ad and with gold, taken; its cards stay after a restart
		[Fact]
		public void ChestInTheStorageOpensIsBoostedAndItsCardsAreKept()
		{
			StartInGarage("\"player\":{\"gold\":100,\"silver\":500,\"level\":3},\"chests\":{\"slots\":[{\"type\":1,\"seed\":5,\"tier\":1,\"state\":2}]}");
			ChestsTB chests = OpenStorage<ChestsTB>(0);
			ChestSlot slot = Chest.GetSlotState(0);

			Assert.True(TapUntil(First<Button_Blue>(chests.container), () => slot.state == ChestSlotState.openning));
			var adv = First<Button_Blue_ADW>(chests.container);
			Assert.True(GameRun.RunUntil(() => !adv.isDisabled, 5));
			Assert.True(TapUntil(adv, () => slot.openingDelay <= 3 * 3600 - 1800));
			int price = slot.openingPrice;
			Assert.True(TapUntil(First<Button_Orange>(chests.container), () => slot.state == ChestSlotState.opened));
			Assert.Equal(100 - price, PlayerState.gold);
			var before = DB.GUI.Chests.ChestOpening.current;
			Assert.True(TapUntil(First<Button_Green>(chests.container), () => DB.GUI.Chests.ChestOpening.current != before));
			Assert.Equal(ChestSlotState.empty, slot.state);
			Assert.True(PlayerState.silver > 500);

			int silver = PlayerState.silver, gold = PlayerState.gold;
			Assert.True(GameRun.RunUntil(() => GameRun.SavedText().Contains("\"slots\":[{},"), 400));
			LanteTra.Application.PrepareToRestert(() => { });
			Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.OwnerGarage>() != null));
			Assert.Equal(ChestSlotState.empty, Chest.GetSlotState(0).state);
			Assert.Equal(silver, PlayerState.silver);
			Assert.Equal(gold, PlayerState.gold);
		}

		// a chest opened with every paint tier opened by the collection (260 paints): the chest's paint card is shown with the others
		[Fact]
		public void ChestCardsAreAllShownWithThePaintCollectionComplete()
		{
			StartInGarage("\"player\":{\"level\":3},\"chests\":{\"slots\":[{\"type\":1,\"seed\":2,\"tier\":1,\"state\":4}]},\"collections\":{\"list\":[260]}");
			var cards = Chest.Create(ChestType.small, 2, 1).CreateContent();
			Assert.Contains(cards, c => c is DB.Cards.CollectionItemCard);
			ChestsTB chests = OpenStorage<ChestsTB>(0);
			var before = DB.GUI.Chests.ChestOpening.current;
			Assert.True(TapUntil(First<Button_Green>(chests.container), () => DB.GUI.Chests.ChestOpening.current != before));

			Assert.True(GameRun.RunUntil(() => All<DB.GUI.BigCard>(root).Count == cards.Count, 10));
		}

		// a special booster is made from three normal ones and silver, from its info window
		[Fact]
		public void BoosterIsCraftedFromItsRecipe()
		{
			StartInGarage("\"player\":{\"silver\":6000,\"level\":3},\"boosters\":{\"amount\":[4]}");
			var boosters = OpenStorage<DB.GUI.Garage.Storage.Boosters.BoostersTB>(1);
			var pages = First<LanteTra.UI.Advanced.PageSlider>(boosters.container);
			pages.SwitchToPage(1);
			GameRun.RunUntil(() => false, 2);
			GameRun.Tap(First<DB.GUI.BoosterBig>(pages.GetPage(1)));
			var window = First<DB.GUI.Garage.Storage.Boosters.InfoWindow>(LanteTra.UI.GUI.active.rootNode);

			var preheat = DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_preheat_T2);
			Assert.True(TapUntil(First<DB.GUI.Garage.Storage.Boosters.CreateButton>(window), () => preheat.count == 1));
			Assert.Equal(1, DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_preheat_T1).count);
			Assert.Equal(1000, PlayerState.silver);
		}

		// the booster storage's page dots: one tapped after another each turn the pages (the tier's boosters)
		[Fact]
		public void BoosterPagesTurnByTheirDotsOneAfterAnother()
		{
			StartInGarage("\"player\":{\"level\":3}");
			var boosters = OpenStorage<DB.GUI.Garage.Storage.Boosters.BoostersTB>(1);
			var pages = First<LanteTra.UI.Advanced.PageSlider>(boosters.container);
			var dots = All<TexturedRect>(First<DB.GUI.PageSwitcher>(boosters.container));
			Assert.True(TapUntil(dots[1], () => pages.curentPageIndex == 1));
			Assert.True(TapUntil(dots[2], () => pages.curentPageIndex == 2));
		}

		// the premium shop from the bottom bar: gold to silver, a resource at the market's price, a chest for gold
		[Fact]
		public void PremiumShopConvertsGoldAndSellsResourcesAndChests()
		{
			StartInGarage("\"player\":{\"gold\":1000,\"silver\":0,\"level\":3}");
			GameRun.Tap(GameRun.Find("shop"));
			GameRun.RunUntil(() => false, 1);

			OpenShopPartition(1);
			var slider = First<DB.GUI.PremiumShop.SilverPartition.ConvertSlider>(root);
			float rail = 0.0394f * Screen.height, y = Screen.height - slider.v2Position.y - slider.v2Size.y * 0.5f;
			Input.TouchDown(0, new Vector2(slider.v2Position.x + rail, y));
			Player.Frame(0.1f);
			Input.TouchMove(0, new Vector2(slider.v2Position.x + rail + (slider.v2Size.x - 2 * rail) * 0.1f, y));
			Player.Frame(0.1f);
			Input.TouchUp(0);
			Player.Frame(0.1f);
			Assert.True(TapUntil(First<DB.GUI.PremiumShop.SilverPartition.ConvertButton>(root), () => PlayerState.gold == 900));
			Assert.Equal(100 * 200, PlayerState.silver);

			OpenShopPartition(2);
			var metal = DB.Resource.GetResource(DB.ResourceID.metall);
			Assert.True(TapUntil(First<DB.GUI.PremiumShop.ResourceBuyButton>(root), () => metal.count == 1));
			Assert.Equal(900 - 25, PlayerState.gold);
			Assert.Equal(25 + 5, DB.PremiumShop.Resource.ResourceMarket.GetPrice(0));

			OpenShopPartition(3);
			int price = Chest.Create(ChestType.shop_small, 1, Chest.globalChestTier).GetPrice();
			var before = DB.GUI.Chests.ChestOpening.current;
			Assert.True(TapUntil(First<DB.GUI.PremiumShop.ChestPartition.OpenButton>(root), () => DB.GUI.Chests.ChestOpening.current != before));
			Assert.Equal(875 - price, PlayerState.gold);
		}

		// an offer past its time (the NSX) is gone; a limited offer (the GT86 package) goes through the store, which
		// answers unpaid: nothing is granted
		[Fact]
		public void LimitedOfferGoesThroughTheStoreAndUnpaidGrantsNothing()
		{
			int now = LanteTra.Application.localTime;
			StartInGarage("\"player\":{\"gold\":10,\"level\":3},\"premium\":{\"actions\":{\"list\":[{\"id\":2,\"state\":0,\"exp\":" + (now - 1) + "},{\"id\":3,\"state\":0,\"exp\":" + (now + 86400) + "}]}}");
			// offers are checked once a wall-clock second
			Assert.True(GameRun.RunUntil(() => DB.PremiumShop.Actions.ShopAction.actionList.Count == 1, 60));
			Assert.IsType<DB.PremiumShop.Actions.Car.Toyota86>(DB.PremiumShop.Actions.ShopAction.actionList[0]);
			TapUntil(First<DB.GUI.Garage.Actions.ActionsIcon>(root), () => All<DB.GUI.NotificationButtonGreen>(root).Count == 1);
			var buy = First<DB.GUI.NotificationButtonGreen>(root);
			Assert.True(GameRun.RunUntil(() => !buy.isDisabled, 5));

			Assert.True(TapUntil(buy, () => Reported("PurchaseFailed")));
			Assert.Equal(10, PlayerState.gold);
			Assert.Empty(DB.Cars.Car.playerCars);
			Assert.Equal(DB.PremiumShop.Actions.ActionState.waitTimer, DB.PremiumShop.Actions.ShopAction.actionList[0].paymentState);
		}

		// the rules these rest on

		// a gold boost short of gold asks for gold and leaves the timer running
		[Fact]
		public void GoldBoostShortOfGoldAsksForGoldAndKeepsTheTimer()
		{
			StartInGarage("\"player\":{\"gold\":0,\"level\":3},\"chests\":{\"slots\":[{\"type\":1,\"seed\":5,\"tier\":1,\"state\":3,\"time\":" + (LanteTra.Application.localTime + 3600) + "}]}");
			ChestsTB chests = OpenStorage<ChestsTB>(0);

			Assert.True(TapUntil(First<Button_Orange>(chests.container), () => All<DB.GUI.Popup.NeedMoreGold>(root).Count == 1));
			Assert.Equal(ChestSlotState.openning, Chest.GetSlotState(0).state);
			Assert.Equal(0, PlayerState.gold);
		}

		// the free chest in the garage opens when its cooldown is over, then waits four hours, also after a restart
		[Fact]
		public void FreeChestOpensThenWaitsItsCooldown()
		{
			StartInGarage("\"progress\":\"AAIAAAAAAAAAAAA=\",\"chests\":{\"free\":0}");
			var before = DB.GUI.Chests.ChestOpening.current;
			GameRun.Tap(First<FreeChest>(root));
			Assert.True(GameRun.RunUntil(() => DB.GUI.Chests.ChestOpening.current != before, 5));
			Assert.InRange(Chest.GetFreeCooldown(), Chest.freeChestCooldown - 5, Chest.freeChestCooldown);

			Assert.True(GameRun.RunUntil(() => !GameRun.SavedText().Contains("\"free\":0"), 400));
			LanteTra.Application.PrepareToRestert(() => { });
			Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.OwnerGarage>() != null));
			Assert.InRange(Chest.GetFreeCooldown(), Chest.freeChestCooldown - 60, Chest.freeChestCooldown);
		}

		// a chest's cards come from its seed, within its table
		[Fact]
		public void ChestContentComesFromItsSeedWithinItsTable()
		{
			StartInGarage("\"player\":{\"level\":3}");
			Chest chest = Chest.Create(ChestType.medium, 42, 2);
			var cards = chest.CreateContent();
			var again = Chest.Create(ChestType.medium, 42, 2).CreateContent();

			Assert.Equal(cards.ConvertAll(c => c.cardType + ":" + c.count), again.ConvertAll(c => c.cardType + ":" + c.count));
			var silver = (DB.Cards.SilverCard)cards.Find(c => c is DB.Cards.SilverCard);
			Assert.InRange(silver.amount, chest.content.silverMin, chest.content.silverMax);
			int normal = 0;
			foreach (var card in cards) { if (card is DB.Cards.BoosterCard && card.tier == DB.Cards.CardsTier.normal) normal += card.count; }
			Assert.InRange(normal, chest.content.booster_normal_min / 10, chest.content.booster_normal_max / 10);
		}

		// a booster is not made while a material or the silver is short
		[Fact]
		public void CraftIsRefusedWhenAMaterialOrTheSilverIsShort()
		{
			StartInGarage("\"player\":{\"silver\":100,\"level\":3},\"boosters\":{\"amount\":[2,0,0,3]}");
			var boosters = OpenStorage<DB.GUI.Garage.Storage.Boosters.BoostersTB>(1);
			var pages = First<LanteTra.UI.Advanced.PageSlider>(boosters.container);
			pages.SwitchToPage(1);
			GameRun.RunUntil(() => false, 2);
			GameRun.Tap(First<DB.GUI.BoosterBig>(pages.GetPage(1)));
			var window = First<DB.GUI.Garage.Storage.Boosters.InfoWindow>(root);
			TapUntil(First<DB.GUI.Garage.Storage.Boosters.CreateButton>(window), () => false);
			Assert.Equal(0, DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_preheat_T2).count);

			var fuel = DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_sport_fuel_T2);
			window = new DB.GUI.Garage.Storage.Boosters.InfoWindow(fuel);
			Assert.True(TapUntil(First<DB.GUI.Garage.Storage.Boosters.CreateButton>(window), () => All<DB.GUI.Popup.NeedMoreSilver>(root).Count == 1));
			Assert.Equal(0, fuel.count);
			Assert.Equal(2, DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_preheat_T1).count);
			Assert.Equal(3, DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_sport_fuel_T1).count);
			Assert.Equal(100, PlayerState.silver);
		}

		// the market's prices rise by their step per purchase and fall back once the day since the first one is over
		[Fact]
		public void MarketPricesKeepTheirCountsForADay()
		{
			var counts = new List<object> { 2, 0, 0, 1, 0, 0 };
			DB.PremiumShop.Resource.ResourceMarket.Load(new Dictionary<string, object> { { "cooldown", LanteTra.Application.localTime + 3600 }, { "count", counts } });
			Assert.Equal(25 + 2 * 5, DB.PremiumShop.Resource.ResourceMarket.GetPrice(0));
			Assert.Equal(70 + 15, DB.PremiumShop.Resource.ResourceMarket.GetPrice(3));

			DB.PremiumShop.Resource.ResourceMarket.Load(new Dictionary<string, object> { { "cooldown", LanteTra.Application.localTime - 1 }, { "count", counts } });
			Assert.Equal(25, DB.PremiumShop.Resource.ResourceMarket.GetPrice(0));
			Assert.Equal(0, DB.PremiumShop.Resource.ResourceMarket.priceCooldownTime);
		}

		// a gold set through the store: unpaid, nothing; paid by the test, the receipt check refuses it: nothing
		[Fact]
		public void StoreGrantsNoGoldUnpaidNorPaidWithoutAValidReceipt()
		{
			StartInGarage("\"player\":{\"gold\":10,\"level\":3}");
			GameRun.Tap(GameRun.Find("shop"));
			GameRun.RunUntil(() => false, 1);
			var set = First<DB.GUI.PremiumShop.GoldElement>(root);

			Assert.True(TapUntil(set, () => Reported("PurchaseFailed")));
			Assert.Equal(10, PlayerState.gold);

			UnityEngine.Purchasing.StandardPurchasingModule.SetPaidForTest(DB.IAP.StoreManager.GetReadyConsumable("Gold.Set_1").storeId);
			Assert.True(TapUntil(set, () => Reported("Signature check fail. Hack detected")));
			Assert.Equal(10, PlayerState.gold);
		}

		// the booster pack offer as the training adds it (the city map banner's window), paid by the test: the receipt check refuses it, no boosters
		[Fact]
		public void PaidBoosterPackWithoutAValidReceiptGrantsNoBoosters()
		{
			StartInGarage("\"premium\":{\"actions\":{\"list\":[{\"id\":1,\"state\":0,\"exp\":" + (LanteTra.Application.localTime + 86400) + "}]}}");
			var pack = DB.PremiumShop.Actions.ShopAction.GetExisted<DB.PremiumShop.Actions.Pack.BoosterPack>();
			pack.OpenWindow();
			var buy = First<DB.GUI.NotificationButtonGreen>(root);
			Assert.True(GameRun.RunUntil(() => !buy.isDisabled, 5));

			UnityEngine.Purchasing.StandardPurchasingModule.SetPaidForTest(DB.IAP.StoreManager.GetReadyConsumable("Package.Boosters").storeId);
			Assert.True(TapUntil(buy, () => Reported("Signature check fail. Hack detected")));
			Assert.Equal(0, DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_preheat_T3).count + DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.pers_shifting_T3).count);
			Assert.Equal(DB.PremiumShop.Actions.ActionState.waitTimer, pack.paymentState);
		}

		// a booster pack bought before (state bought in the save) is taken from its window: ten top-tier boosters
		[Fact]
		public void BoughtBoosterPackIsTakenAsTenTopBoosters()
		{
			StartInGarage("\"premium\":{\"actions\":{\"list\":[{\"id\":1,\"state\":3}]}}");
			DB.PremiumShop.Actions.ShopAction.GetExisted<DB.PremiumShop.Actions.Pack.BoosterPack>().OpenWindow();
			var top = new[] { DB.Boosters.BoosterId.car_sport_fuel_T3, DB.Boosters.BoosterId.car_nitro_capacity_T3, DB.Boosters.BoosterId.car_preheat_T3, DB.Boosters.BoosterId.pers_shifting_T3, DB.Boosters.BoosterId.pers_reaction_T3 };
			Func<int> count = () => Array.ConvertAll(top, id => DB.Boosters.Booster.GetBooster(id).count).Sum();

			Assert.True(TapUntil(First<DB.GUI.NotificationButtonGreen>(root), () => count() > 0));
			Assert.Equal(10, count());
		}
	}
}
