/*
 * Plays the restaurant with a preset visit count: dishes are dragged to the doll, her animator
 * state is read, and pays are gathered from GenerateStarSingal, with -1 standing for any dispatch
 * whose count is not 5. Dishes and EatStates pair up by index. SavedRecord reads the save file, so
 * the tests check what the scene wrote to disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class RestaurantTests
	{
		static readonly string[] Dishes = { "Hamburg", "Cake", "Salad", "Juice", "Coffee" };
		static readonly string[] EatStates = { "EatHamburger", "EatCake", "EatSalad", "DrinkJuice", "DrinkCoffee" };

		static GameRestaurantSceneManager EnterRestaurant(int pTimes = 1)
		{
			// The visit count is set in the hook before the scene loads, so the scene reads it
			// when it starts.
			Play.Enter(GameSceneId.Restaurant, 5f, () => Play.Get<GameRecordStateModel>().restaurantSceneTimes = pTimes);
			return Play.Find("Canvas").GetComponent<GameRestaurantSceneManager>();
		}

		static string State() { return Play.Get<GamePlayerDressController>().mCharacterTrans.GetComponent<Animator>().CurrentState; }

		/// <summary>
		/// Puts the mouse at zero before each drag so every dish drag starts from the same point.
		/// </summary>
		static void Feed(string pDish) { Input.mousePosition = Vector3.zero; GameHost.Drag(pDish, 512, 534); }

		static List<int> Pays()
		{
			var tPays = new List<int>();
			// Recording -1 for other counts keeps unexpected dispatches in the list, so they break
			// the equality checks.
			Play.Get<GenerateStarSingal>().AddListener((count, value) => tPays.Add(count == 5 ? value : -1));
			return tPays;
		}

		static bool LooksWithin(float pSeconds)
		{
			// Steps frame by frame and returns as soon as the "look" state appears.
			for (float t = 0; t < pSeconds; t += Time.deltaTime)
			{
				Engine.Step();
				if (State() == "look") return true;
			}
			return false;
		}

		static string SavedRecord() { return File.ReadAllText(Path.Combine(Application.persistentDataPath, "DB", "game.db")); }

		[Fact]
		public void FiveDishesDraggedToTheMouthAreEatenPayTheirCoinsEndInWinAndNextLeadsToThePhotoStudio()
		{
			var scene = EnterRestaurant();
			var pays = Pays();
			var coins = new List<int>();
			Play.Get<GoldMoveFinishSignal>().AddListener(coins.Add);
			for (int i = 0; i < 5; i++)
			{
				Feed(Dishes[i]);
				Engine.Step();
				Assert.Equal(EatStates[i], State());
				Assert.True(scene.itemAnims[i].isPlaying);
				// Each dish's animation keeps playing, so after dish i exactly i + 1 item
				// animations are running.
				Assert.Equal(i + 1, scene.itemAnims.Count(a => a.isPlaying));
				Engine.Run(2.5f);
			}
			Assert.Equal("Win", State());
			Assert.All(scene.ItemCompleteState.Values, Assert.True);
			Assert.Equal(new[] { 35, 35, 35, 35, 35 }, pays);

			Engine.Run(12f);
			// The five pays of 35 arrive as 25 coins summing to 175.
			Assert.Equal(25, coins.Count);
			Assert.Equal(175, coins.Sum());
			GameHost.Click("Gift");
			GameHost.Click("Gift");
			Engine.Run(3f);
			GameHost.Click("NextButton");
			Engine.Run(6f);
			Assert.Equal("PhotoStudio", Play.Scene());
			// Next leads to PhotoStudio and saves both the cleared first-Next flag and a visit
			// count of 2.
			Assert.Contains("\"firstRestaurantClickNextButton\":false", SavedRecord());
			Assert.Contains("\"restaurantSceneTimes\":2", SavedRecord());
		}

		[Fact]
		public void EachGiftRaisesTheSavedVisitCountAndVisitsOneToFourPayLess()
		{
			EnterRestaurant();
			var pays = Pays();
			for (int i = 0; i < 4; i++)
			{
				Feed(Dishes[i]);
				Engine.Run(2.5f);
				Play.Get<GiftGoldMoveFinishSignal>().Dispatch();
			}
			// Each gift raises the saved visit count before the next dish, so visits 1 to 4 pay
			// 35, 25, 20 and 18, leaving the count at 5.
			Assert.Equal(new[] { 35, 25, 20, 18 }, pays);
			Assert.Contains("\"restaurantSceneTimes\":5", SavedRecord());
		}

		[Fact]
		public void DishesStayPutWhileSheEatsAndEachIsEatenOnce()
		{
			EnterRestaurant();
			var pays = Pays();
			var cake = Play.Find("Cake").transform;
			var place = cake.localPosition;
			Feed("Hamburg");
			Engine.Step();
			// A dish dragged while she is still eating stays where it was and does not replace the
			// current state.
			Feed("Cake");
			Assert.Equal(place, cake.localPosition);
			Engine.Step();
			Assert.Equal("EatHamburger", State());

			Engine.Run(2.5f);
			Assert.Single(pays);
			// A dish already eaten does not start its state again, while an uneaten one still
			// does.
			Feed("Hamburg");
			Engine.Step();
			Assert.NotEqual("EatHamburger", State());
			Feed("Cake");
			Engine.Step();
			Assert.Equal("EatCake", State());
		}

		[Fact]
		public void TheTipBlinksThreeTimesWithTheHandFromBelowTheDishUntilSwitchedOff()
		{
			EnterRestaurant();
			var tip = Play.Find("Tip").GetComponent<GameRestaurantTipView>();
			var light = tip.TipTrans.GetChild(0).gameObject;
			Play.Get<RestaurantTipSignal>().Dispatch(GameRestaurantItemId.Cake, true);
			// The hand is placed 90 units below ItemTrans[1], the Cake's entry in the same order
			// as Dishes.
			Assert.Equal(tip.ItemTrans[1].localPosition - new Vector3(0, 90, 0), tip.handTrans.localPosition);
			Assert.True(tip.handTrans.gameObject.activeSelf);
			int blinks = 0;
			for (float t = 0; t < 6f; t += Time.deltaTime)
			{
				bool wasOn = light.activeSelf;
				Engine.Step();
				// Counting only off-to-on changes means the light must turn on three times within
				// 6 seconds and then stay off.
				if (!wasOn && light.activeSelf) blinks++;
			}
			Assert.Equal(3, blinks);

			// Dispatching true again restarts the blink; false turns the light and hand off within
			// 2 seconds.
			Play.Get<RestaurantTipSignal>().Dispatch(GameRestaurantItemId.Cake, true);
			Engine.Run(0.6f);
			Assert.True(light.activeSelf);
			Play.Get<RestaurantTipSignal>().Dispatch(GameRestaurantItemId.Cake, false);
			Engine.Run(2f);
			Assert.False(light.activeSelf);
			Assert.False(tip.handTrans.gameObject.activeSelf);
		}

		[Fact]
		public void SheLooksAroundWithinEightSecondsUntilTheGiftIsAskedFor()
		{
			EnterRestaurant();
			Assert.True(LooksWithin(8.5f));
			Engine.Run(3f);
			// Once the gift is requested she is expected not to look around for 20 seconds.
			Play.Get<GameRequestGiftSignal>().Dispatch(GameSceneId.Restaurant);
			Assert.False(LooksWithin(20f));
		}

		[Fact]
		public void AfterTheFifthDishSheNoLongerLooksAround()
		{
			EnterRestaurant(4);
			foreach (var dish in Dishes)
			{
				Feed(dish);
				Engine.Run(2.5f);
			}
			Engine.Run(15f);
			// On visit 4 each dish pays 18, so five dishes give 90, and she no longer looks
			// around.
			Assert.Equal("90/100", Play.Text("scoreText"));
			Assert.False(LooksWithin(20f));
		}
	}
}
