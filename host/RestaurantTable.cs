// The restaurant scene: the doll's eating controller, five dishes, the tip hand with the mouth
// target, the fork, the scene bar, coins, gift, Next button and bubble.
using System.Linq;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>Dishes in the item ids' order, each with its eat state and clip.</summary>
		static readonly string[][] restaurantDishes =
		{
			new[] { "Hamburg", "IsEatHamburger", "EatHamburger", "restaurant_hamburger" },
			new[] { "Cake", "IsEatCake", "EatCake", "restaurant_cake" },
			new[] { "Salad", "IsEatSalad", "EatSalad", "restaurant_salad" },
			new[] { "Juice", "IsDrinkJuice", "DrinkJuice", "restaurant_heguozhi" },
			new[] { "Coffee", "IsDrinkCoffee", "DrinkCoffee", "restaurant_coffee" },
		};

		/// <summary>
		/// Builds the restaurant scene and the animator controller its doll plays. restaurantDishes
		/// drives both: it gives each dish a node, an eat state with its clip, and a slot in the
		/// manager's and the tip view's arrays, all in the same order. The dish nodes go first
		/// under Canvas, ahead of the tip, bubble and bar. Every link between them is looked up by
		/// name in setup steps, which run once the whole tree exists.
		/// </summary>
		static RuntimeAnimatorController RestaurantController()
		{
			var c = new RuntimeAnimatorController { name = "RestaurantController" };
			// Each dish adds a transition from Any on its flag to its state, with the dish's clip
			// and a 2-second length; for Cake that is IsEatCake to EatCake, playing
			// restaurant_cake.
			foreach (var d in restaurantDishes)
				c.Transition("Any", d[1], d[2]).Clip(d[2], d[3]).Length(d[2], 2f);
			return c.Transition("Any", "IsLook", "look").Clip("look", "restaurant_dengdaishiwu").Length("look", 2f)
				.Transition("Any", "IsWin", "Win").Clip("Win", "restaurant_chibaohezu").Length("Win", 10f);
		}

		static Node[] RestaurantScene()
		{
			// One position serves both the mouth collider and the tip view's target, so the two
			// stay at the same point.
			var mouth = new Vector3(0, 150, 0);
			var click = ClickTo<GameRestaurantSceneManager>(v => v.ChangeNextSceneId());
			// Dish i sits at x = -300 + 150i, which spreads the five from -300 to 300 at y -250,
			// and gets item id i + 1, from Hamburg 1 to Coffee 5. mouthObj is found through the
			// Canvas because Tip is a later sibling that already exists when setup runs.
			var dishes = restaurantDishes.Select((d, i) => (object)N(d[0], typeof(Image), typeof(Animation), typeof(GameRestaurantFoodView),
				Set<Transform>(t => t.localPosition = new Vector3(-300 + i * 150, -250, 0)),
				Set<Animation>(a => { a.clip = new AnimationClip { name = "dish_" + d[0].ToLower() }; a[a.clip.name].wrapMode = WrapMode.ClampForever; }),
				Set<GameRestaurantFoodView>(v => { v.itemId = (GameRestaurantItemId)(i + 1); v.mouthObj = v.transform.parent.Find("Tip/mouth").gameObject; })));
			var items = new object[] {
				N("AnchorBottom"),
				StatesBar(GameSceneId.Restaurant),
				N("Tip", typeof(GameRestaurantTipView),
					N("TipTrans", N("Tip1", typeof(Image), "inactive"), N("Tip2", typeof(Image), "inactive"), N("Tip3", typeof(Image), "inactive")),
					N("handTrans", typeof(Image), "inactive"),
					N("mouth", typeof(BoxCollider), Set<Transform>(t => t.localPosition = mouth), Set<BoxCollider>(b => b.size = new Vector3(120, 120, 1))),
					Set<GameRestaurantTipView>(v => { v.targetPos = mouth; v.ItemTrans = restaurantDishes.Select(d => v.transform.parent.Find(d[0])).ToArray(); })),
				N("forkAnims", typeof(Animation)),
				Bubble(GameSceneId.Restaurant, GameSceneId.Map, GameSceneId.Map, new object[] { click }, click, N("BubbleImage", typeof(Image))),
				Stars(7, 200),
				Set<Transform>(t => t.localScale = Vector3.one * 0.01f),
				Set<GameRestaurantSceneManager>(v =>
				{
					// The manager sits on the Canvas itself, so each dish is a direct child found
					// by its name.
					v.itemAnims = restaurantDishes.Select(d => v.transform.Find(d[0]).GetComponent<Animation>()).ToArray();
					v.targetAnimatorController = RestaurantController();
					v.NextButton = v.transform.Find("Bubble/NextButton").gameObject;
					v.BubbleObj = v.transform.Find("Bubble/BubbleBg").gameObject;
				}),
			};
			// No root here is tagged MainCamera, so BuildScene adds one ahead of these.
			return new[] {
				N("Camera_UI", typeof(Camera)),
				N("Canvas", new object[] { typeof(Canvas), typeof(GameRestaurantSceneManager) }.Concat(dishes).Concat(items).ToArray()),
			};
		}
	}
}
