namespace TabTale.Zenmenia
{
	/// <summary>
	/// The hair record: its key, the first hair and the colour a hair id carries.
	/// </summary>
	public class GameDataManager
	{
		public const string HairId_Init = "hairsalon_hair_item_002_1";

		public readonly string hairKey = "HairRecord";

		/// <summary>
		/// The id's last number, as in hairsalon_hair_item_002_1: LightBrown.
		/// </summary>
		public static CharacterFoodColorType GetHairColorTypeByHairId(string pHairId)
		{
			return (CharacterFoodColorType)int.Parse(pHairId.Substring(pHairId.LastIndexOf('_') + 1));
		}
	}
}
