using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One saved show, kept as JSON in the record list: what the doll wore, the stage, the moves,
	/// the effects by tick and the face.
	/// </summary>
	public class RecordVideoData
	{
		public int showTimesIndex;
		public string showName = string.Empty;
		public string preViewTexturePath = string.Empty;
		public string fansNum = string.Empty;
		public bool isNew = true;
		public string allCloths = string.Empty;
		public string allMakeupTools = string.Empty;
		public string animController = string.Empty;
		public string sceneModels = string.Empty;
		public string animOrderIndex = string.Empty;
		public string danceEffectData = string.Empty;
		public string morphData = string.Empty;

		public void DebugDatas()
		{
			Debug.Log("show record " + showName + ": cloths " + allCloths + " makeup " + allMakeupTools + " models " + sceneModels + " anims " + animOrderIndex + " effects " + danceEffectData + " morph " + morphData);
		}
	}
}
