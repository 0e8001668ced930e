using System;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Item catalogue entries are matched by these names through ToString against their "scene"
	/// property, so renaming a member stops its items from being found.
	/// </summary>
	public enum GameSceneId { None, CoverPage, Home, Map, Dress, MakeUp, Spa, HairSalon, Clinic, Restaurant, TrainingRoom, PhotoStudio, Show, Store, Rank, Video, TShow, CoverShoot }

	/// <summary>
	/// The "category" catalogue property is compared with these names and parsed back with
	/// Enum.Parse, so a renamed member no longer matches its catalogue entries.
	/// </summary>
	public enum AssetCategoryType
	{
		None,
		Basic_Body, Basic_Head,
		Dressup_Leotards, Dressup_Tutus, Dressup_Skirts, Dressup_Tights, Dressup_Shoes, Dressup_Gloves, Dressup_Hairdeco, Dressup_Earrings, Dressup_Necklace,
		HairSalon_Hair,
		Makeup_Eyecolor, Makeup_Eyebrow, Makeup_Eyelash, Makeup_EyeShadow, Makeup_Eyeline, Makeup_Cheek, Makeup_Lipgloss, Makeup_Lipstick, Makeup_Painting,
		Spa_Cleanser, Spa_Concealer, Spa_Dry, Spa_Mask, Spa_Nosestrip, Spa_Perfume, Spa_Pimple, Spa_PimpleSwab, Spa_Pouch, Spa_Steam,
		Photo_AlbumImage, Photo_BgTxture,
		Towel
	}

	/// <summary>
	/// These names are parsed from the catalogue "color" property; Enum.Parse is case-sensitive and
	/// throws on a string that names no member.
	/// </summary>
	public enum AssetColorType { Default, Color_Black, Color_Blue, Color_Brown, Color_Cyan, Color_Green, Color_LightBrown, Color_Lime, Color_Mauve, Color_Orange, Color_Pink, Color_Purple, Color_Red, Color_White, Color_Yellow, Color_Yellow_Green }

	public enum GameDressGroup { Basic }

	public enum DressPersonType { coco }

	public enum GameCharacterTypes { Ada, Bella, Kelly, Regina }

	public enum RoleMegaTypes { }

	public enum DanceStep { None, Start, DesignStage, DesignDance, PlayDance, ShowFinalScore, ViewVideo, Finished }

	public enum GameClinicItemId { Stethoscope, Termomete, Injector, Pill, Spray, IceBag, Corron, Perspective }

	public enum MoveType { Up, Down }

	/// <summary>
	/// Numbering starts at 1, so default(GameRestaurantItemId), which is 0, is not a named member.
	/// </summary>
	public enum GameRestaurantItemId { Hamburg = 1, Cake, Salad, Juice, coffee }

	public enum GameSalonItemId { Shampo, Shower, Drier, Bacteria_comb, Dye, Comb }

	public enum GameButtonID
	{
		CoverShoot_SavePhoto, Photo_ChangeCamera, Photo_ParticleEffect, Photo_PickImageByAlbum, Photo_SavePhoto, Photo_ScreenShot, Photo_SwitchToCamera, Photo_SwitchToImageBg,
		RankPlayerClick, RankPlayerClickName, TShow_Finish_OK, TShow_Pause, TShow_Pause_Continue, TShow_Pause_Map, TShow_Turital_OK
	}

	public enum GameProductId { FullVersion, AllItems, NoAds, FreeItem, Spa, Clinic, DanceMoves, DanceTime, UltimateDance }

	public enum DesignFaceStep { Face, Eye, Nose, Mouth, Skin }

	/// <summary>
	/// All is ~0, so every bit is set and it also covers any flag added later; None is 0.
	/// </summary>
	[Flags]
	public enum ButtonLayerType { None = 0, All = ~0 }

	public enum PhotoIndex { Photo_1, Photo_2, Photo_3 }

	public enum CoverIndex { Cover_1, Cover_2, Cover_3 }

	public enum TrainingGameType { Jumping }

	public enum PhoneMsgType
	{
		FirstPlay, FirstPlayNext, FirstPlayNextTwo, FirstHomeFinish, FirstMainFinish, EndDress, EndMakeUp, EndSpa, DailyInviation, StarEnough,
		ShowRank, ShowRankFirst, ShowRankDrop, LoseMain, VotingResultGood, VotingResultNotPerfect
	}

	public enum PhoneMessageCloseStatus { Close, Go, Later }

	public enum PhoneSenderType { None, Friends }

	public enum HairType { Default, Hair_02, Hair_03, Hair_04, Hair_05, Hair_06, Hair_07 }

	public enum CharacterFoodColorType { Black, LightBrown, Cyan, Yellow, Purple, Red, Pink, Yellow_Green, White, Orange }

	public enum AssetParamType { Cloth }

	public enum ChangeColorType { Appear, Disappear, UnSelect, BeDefault, White }

	public enum StoreType { Mini, Normal }

	public enum PhotoBgType { ImageBg, RealBg_BackCamera, RealBg_FrontCamera }

	public enum MyStatusType { Rank, Video }

	public enum GameLanguage { English, ChineseSimplified, ChineseTraditional, Japanese, Korean, Russia }

	public enum TShowSceneStatus { None, Enter, Show, Finished }
	public enum TShowAniName { AniName_Error, AniName_Win }

	public enum MakeupStepType { EyeShadow, EyeLine, EyeBrow, Cheek, LipStick, LipGloss, FacePainting, PimpleSwab }

	/// <summary>
	/// The values are fixed explicitly, so inserting members does not shift them.
	/// </summary>
	public enum MakeupCanvasLayer { LipsArea1 = 1, Mark = 101 }

	public enum CharacterLogicAnimaitonId { WhatCanHelpYou, AfterMakeUp, RandomChangeState }

	public enum LockGameObjectType { UI, Three_DIm }

	public enum EnteySceneClickType { From_Other, From_Done_Click, From_Phone_Click, From_Map_Click, From_Invite_Click, From_Thought_Bubble_Click }
}

namespace TabTale
{
	public enum MsgTransgromType { }
}
