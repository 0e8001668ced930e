/*
 * Holds named lists of sound identifiers that callers pass to SoundManager.PlaySound. They are
 * reached through the static Map property, which loads a ScriptableObject asset named
 * CustomSoundMapping from Resources on first use and caches it. Each list defaults to one entry,
 * but values saved in the asset replace these initializers, so editing a default here does not
 * change an existing asset. Several entries share an identifier, so changing one value in the
 * asset leaves its siblings unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

namespace TabTale.Zenmenia
{
	public class CustomSoundMapping : ScriptableObject
	{
		/// <summary>
		/// This is a list rather than a single string, so one cue can name several sounds; the
		/// whole list is handed to PlaySound.
		/// </summary>
		public List<string> CommonButtonClick = new List<string>(){"1.01"};
		public List<string> BuildingButtonClick = new List<string>(){"1.02"};
		public List<string> CategoryButtonClick = new List<string>(){"1.18"};
		public List<string> CategoryItemButtonClick = new List<string>(){"1.01"};
		public List<string> EffectToComplete = new List<string>(){"1.03"};
		public List<string> SingleEffectToComplete = new List<string>(){"1.04"};
		public List<string> GoldDown = new List<string>(){"1.05"};
		public List<string> GoldFly = new List<string>(){"1.06"};
		/// <summary>
		/// GoldFlyToTarget, StarFlyToMapButton and EffectComplete all default to 1.07, while
		/// GoldFly and ClickStarFlyToMapButton both default to 1.06.
		/// </summary>
		public List<string> GoldFlyToTarget = new List<string>(){"1.07"};
		public List<string> GiftDown = new List<string>(){"1.09"};
		public List<string> OpenGift = new List<string>(){"1.10"};
		public List<string> ClickStarFlyToMapButton = new List<string>(){"1.06"};
		public List<string> StarFlyToMapButton = new List<string>(){"1.07"};
		public List<string> OpenBubble = new List<string>(){"1.13"};
		public List<string> BubbleClick = new List<string>(){"1.14"};
		public List<string> CompleteStarParticle = new List<string>(){"1.15"};
		public List<string> OpenNextButton = new List<string>(){"1.16"};

		/// <summary>
		/// Background music entries use named identifiers rather than the numbered form used by the
		/// effect cues.
		/// </summary>
		public List<string> CoverBgMusic = new List<string>(){"BGM_Cover"};
		public List<string> MapBgMusic = new List<string>(){"BGM_Map"};
		public List<string> RoomBgMusic = new List<string>(){"BGM_Scene"};
		public List<string> CommonScreenShot = new List<string>(){"1.19"};
		
		//Salon
		//--------Dress---------------
		public List<string> CommonDressEffect = new List<string>(){"1.15"};
		//--------Spa-----------------
		public List<string> SpaBrushEffect = new List<string>(){"3.03"};
		/// <summary>
		/// SpaPimpleEffect, SpaPimpleSwabEffect, SpaConclearEffect and NosestripOffEffect default
		/// to the same identifiers as the four Bacteria entries below, in a different order.
		/// </summary>
		public List<string> SpaPimpleEffect = new List<string>(){"3.09"};
		public List<string> SpaPimpleSwabEffect = new List<string>(){"3.08"};
		public List<string> NosestripOnEffect = new List<string>(){"3.05"};
		public List<string> NosestripOffEffect = new List<string>(){"3.06"};
		public List<string> SpaConclearEffect = new List<string>(){"3.07"};
		//--------SalonCover-----------
		public List<string> CoverShootSelectCover = new List<string>(){"3.07"};
		public List<string> CoverShootParticle = new List<string>(){"1.15"};		
		
		//--------Restaurant------------
		public List<string> SalonShampo = new List<string>(){"3.01"};
		/// <summary>
		/// Bacteria01 to Bacteria04 default to 3.06 through 3.09; CoverShootSelectCover also shares
		/// 3.07.
		/// </summary>
		public List<string> Bacteria01 = new List<string>(){"3.06"};
		public List<string> Bacteria02 = new List<string>(){"3.07"};
		public List<string> Bacteria03 = new List<string>(){"3.08"};
		public List<string> Bacteria04 = new List<string>(){"3.09"};
		public List<string> EatHamburg = new List<string>(){"3.12"};
		public List<string> EatCake = new List<string>(){"3.13"};
		public List<string> EatSalad = new List<string>(){"3.14"};
		public List<string> EatJuice = new List<string>(){"3.15"};
		public List<string> EatCoffee = new List<string>(){"3.16"};
		//--------Hospital------------
		public List<string> Jumping = new List<string>(){"6.01"};
		public List<string> Rotate = new List<string>(){"6.02"};
		public List<string> Timing = new List<string>(){"6.03"};
		public List<string> Injection = new List<string>(){"5.01"};
		public List<string> Thermometer = new List<string>(){"5.02"};
		public List<string> HeatFly = new List<string>(){"5.03"};
		public List<string> XMeachinWaining = new List<string>(){"5.07"};
		public List<string> Bone01 = new List<string>(){"5.13"};
		public List<string> Bone02 = new List<string>(){"5.14"};
		public List<string> Bone03 = new List<string>(){"5.15"};
		
		/// <summary>
		/// EffectComplete and SingleComplete match the defaults of GoldFlyToTarget and
		/// EffectToComplete, but they are separate fields that can diverge in the asset.
		/// </summary>
		public List<string> EffectComplete = new List<string>(){"1.07"};
		public List<string> SingleComplete = new List<string>(){"1.03"};
		
		public List<string> ShowEndEffect = new List<string>(){"7.07"};
		public List<string> ShowScoreEffect = new List<string>(){"7.09"};
		public List<string> ShowStarEffect = new List<string>(){"7.10"};
		public List<string> ShowDesignStage = new List<string>(){"7.11"};
		
		public List<string> ShowCurtainOpen = new List<string>(){"7.12"};
		public List<string> ShowBeforeCurtainOpen = new List<string>(){"7.13"};
		public List<string> ShowCurtainClose = new List<string>(){"7.14"};
		
		public List<string> PimpleNeedle = new List<string>(){"8.03"};
		public List<string> PimpleSwab = new List<string>(){"8.04"};
		public List<string> Nosestripup = new List<string>(){"8.05"};
		public List<string> Nosestripdown = new List<string>(){"8.06"};
		
		public List<string> Cucumber = new List<string>(){"8.11"};

		
		/// <summary>
		/// Static cache shared by all callers; it stays null until the first Map access.
		/// </summary>
		private static CustomSoundMapping _map;
		public static CustomSoundMapping Map
		{
			get
			{
				// If the asset is missing or is not a CustomSoundMapping, the as-cast yields null.
				// The getter then returns null, and the load is tried again on the next access.
				if(_map == null)
				{
					_map = Resources.Load("CustomSoundMapping") as CustomSoundMapping;
				}
				return _map;
			}
		}
	}
}
