/*
 * Holds the saved doll as a record that round-trips through LitJson. The string constructor parses
 * a record and copies its fields, and ToJsonString writes all four public fields back out. The
 * setters replace single fields between a load and a save.
 */
using System.Collections.Generic;
using LitJson;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The saved doll: its type, worn clothes, face design and name, kept as one JSON string.
	/// </summary>
	public class CocoCharacterRecordData
	{
		public string characterType = string.Empty;
		public List<string> clothContent = new List<string>();
		public string faceData = string.Empty;
		public string characterName = string.Empty;

		public CocoCharacterRecordData()
		{
		}

		public CocoCharacterRecordData(string pJsonString)
		{
			// Null or empty input leaves every field at its empty default.
			if (string.IsNullOrEmpty(pJsonString))
				return;
			var tData = JsonMapper.ToObject<CocoCharacterRecordData>(pJsonString);
			characterType = tData.characterType;
			// Keeps the list non-null when the parsed record has no list, so callers can read
			// Count.
			clothContent = tData.clothContent ?? new List<string>();
			faceData = tData.faceData;
			characterName = tData.characterName;
		}

		public CocoCharacterRecordData(string pCharacterType, List<string> pClothList)
		{
			characterType = pCharacterType;
			// Copies the list, so later edits to the caller's list don't reach the record.
			clothContent = new List<string>(pClothList);
		}

		public void SetCharacterType(string pType)
		{
			characterType = pType;
		}

		public void SetClothContentString(List<string> pClothList)
		{
			// Unlike the constructor, this keeps the caller's list itself, so later edits to that
			// list show in the record.
			clothContent = pClothList;
		}

		public void SetFaceDataString(string pFaceData)
		{
			faceData = pFaceData;
		}

		public void SetCharacterName(string pName)
		{
			characterName = pName;
		}

		public string ToJsonString()
		{
			return JsonMapper.ToJson(this);
		}
	}
}
